/*
 * A clickable list row that toggles its own highlight and reports its id to its SelectionMenu, or
 * an empty string when it becomes unselected.
 */
using UnityEngine; 
using UnityEngine.UI; 

public class SelectionMenuElement : MonoBehaviour 
{ 
    [SerializeField] private Image bkg;
    [SerializeField] private string id;
    [SerializeField] private MyText element_name;  
    public Color selected_color;
    public Color normal_color;
    private bool selected_state;
    private SelectionMenu menu;

    public void Init(string name, SelectionMenu menu, string id)
    {
        this.id = id;
        selected_state = false;
        element_name.text = name;
        this.menu = menu;
        bkg.color = normal_color;
    }

    public void Select()
    {
        selected_state = !selected_state;
        if (selected_state)
        {
            bkg.color = selected_color;
            menu.Select(id);
        }
        else
        {
            bkg.color = normal_color;
            menu.Select(string.Empty);
        }
    }

    public void CheckName(string other)
    {
        // Clears the highlight without calling back into the menu, so deselecting the other rows
        // does not reset the new selection.
        if (id != other && selected_state)
        {
            selected_state = false;
            bkg.color = normal_color;
        }
    }
} 
