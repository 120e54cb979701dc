/*
 * Shows a three-item scrolling window over a list of id and name entries, with a scroll cursor
 * that is sized and positioned to match. Fill stores the list and the selection callback,
 * ChangeView moves the window by one, and each ReDraw rebuilds the visible elements and clears the
 * selection. Elements report clicks through Select, which forwards the id to the callback and
 * deselects the other visible elements.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SelectionMenu : MonoBehaviour
{
    public delegate void VoidStringAction(string id);
    public MainMenu mainMenu;
    public VoidStringAction OutSelect;
    [SerializeField] private RectTransform cursor;
    [SerializeField] private RectTransform cursor_field;
    [SerializeField] private float cursor_min_h;
    public Transform contentPanel;
    public GameObject baseElement;
    public Button selectButton;
    [SerializeField] private List<GameObject> elements = new List<GameObject>();
    private int element_index;

    private List<DatabaseElement> database;
    public void Fill(List<DatabaseElement> database, VoidStringAction action)
    {
        this.database = database;
        // Handlers are added, not replaced, so calling Fill twice with the same action makes it
        // run twice per selection. Fill must run before ReDraw or Select, because both invoke
        // OutSelect without a null check.
        OutSelect += action;

        element_index = 0;

        ReDraw();
    }

    private void ReDraw()
    {
        foreach (GameObject element in elements)
        {
            Destroy(element);
        }
        elements.Clear();
        
        selectButton.interactable = false;
        // Every redraw clears the selection, since the selected element may have been destroyed.
        OutSelect(string.Empty);

        for (int i = element_index; (i < element_index + 3 && i < database.Count); i++)
        {
            GameObject element = Instantiate(baseElement);

            element.transform.SetParent(contentPanel);
            element.transform.localScale = Vector3.one;

            element.GetComponent<SelectionMenuElement>().Init(database[i].name, this, database[i].id);
            
            elements.Add(element);
        }
        
        // Cursor size and position follow the scroll range. With 7 items, a 100-unit field and a
        // smaller minimum, db_len is 4 and the cursor is 25 high, and y is 75 at index 0, 37.5 at
        // index 2 and 0 at index 4. With 3 or fewer items db_len is 1 and the cursor fills the
        // field.
        int db_len = (database.Count > 3) ? database.Count - 3 : 1;
        float cursor_height = cursor_field.rect.height * (1f / db_len);
        cursor_height = (cursor_height > cursor_min_h) ? cursor_height : cursor_min_h;
        cursor.sizeDelta = new Vector2(cursor_field.rect.width, cursor_height);
        float y = (cursor_field.rect.height - cursor_height) * (db_len - element_index) / db_len;
        y = (y + cursor_height > cursor_field.rect.height) ? cursor_field.rect.height - cursor_height : y;
        if (element_index + 3 > database.Count) y = 0;
        cursor.localPosition = new Vector2(0, y);
    }
    
    public void ChangeView(bool up)
    {
        int prev = element_index;
        
        if (up) element_index--;
        else element_index++;

        // Caps the index at the last full window, Count minus 3, but never moves it below its
        // previous value. With 3 or fewer items both directions end at 0 and nothing is redrawn.
        if (element_index >= database.Count - 3) 
        {
            element_index = database.Count - 3;
            if (element_index < prev) element_index = prev;
        }
        
        if (element_index < 0) element_index = 0;
        
        if (prev != element_index) ReDraw();
    }

    public void Select(string name)
    {
        OutSelect(name);
        if (name == string.Empty) selectButton.interactable = false;
        else
        {
            selectButton.interactable = true;
            foreach (GameObject element in elements)
            {
                element.GetComponent<SelectionMenuElement>().CheckName(name);
            }
        }
    }
}
