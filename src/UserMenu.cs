/*
 * Pages through a user list two at a time. Fill sets the list and whether picking is allowed,
 * ReDraw rebuilds the visible rows and arrows, and rows call Select. Remove toggles a remove mode
 * in which a pick forgets the user through NetworkManager instead of selecting it. Add sets the
 * login screen's ScreenBack caller to this menu before starting AddUser.
 */
using System; 
using System.Collections.Generic; 
using UnityEngine; 

public class UserMenu : MonoBehaviour 
{ 
    [SerializeField] private List<User> database;
    public GameObject user_element_base;
    public GameObject leftArrow;
    public GameObject rightArrow;
    public GameObject removeIndicator;
    private bool remove_active;
    public GameObject noUsersMessage;
    public Transform contentPanel;
    public MainMenu mainMenu;
    private int element_index;
    private bool _selectable;
    private List<GameObject> elements = new List<GameObject>();


    public void Select(User user)
    {
        // A pick only reaches MainMenu when the list is selectable and remove mode is off.
        // Otherwise, a pick outside remove mode does nothing.
        if (_selectable && !remove_active) mainMenu.SelectUser(user);
        if (remove_active)
        {
            NetworkManager.Instance.ForgetUser(user);
            // Redraws from the same list reference that was given to Fill, at the current page
            // index.
            ReDraw();
        }
    }

    void Start()
    {
        remove_active = false;
        removeIndicator.SetActive(false);
    }
    
    public void Fill(List<User> users, bool selectable)
    {
        element_index = 0;
        database = users;
        
        _selectable = selectable;
        
        ReDraw();
    }

    private void ReDraw()
    {       
        foreach (GameObject element in elements)
        {
            Destroy(element);
        }
        elements.Clear();
        
        if (database.Count > 0) noUsersMessage.SetActive(false);
        else
        {
            leftArrow.SetActive(false);
            rightArrow.SetActive(false);
            noUsersMessage.SetActive(true);
            return;
        }

        if (element_index - 1 < 0) leftArrow.SetActive(false);
        else leftArrow.SetActive(true);
           
        // The right arrow shows only when a row exists past the two on screen. With 5 users it
        // shows at index 0 and 2 and hides at 4.
        if (element_index + 2 >= database.Count) rightArrow.SetActive(false);
        else rightArrow.SetActive(true);
        
        for (int i = element_index; (i < element_index + 2 && i < database.Count); i++)
        {
            GameObject element = Instantiate(user_element_base);

            element.transform.SetParent(contentPanel);
            element.transform.localScale = Vector3.one;

            
            element.GetComponent<UserElement>().Link(this, database[i]);
            
            elements.Add(element);
        }
    }

    public void Add()
    {
         mainMenu.loginScreen.GetComponent<ScreenBack>().caller = this.gameObject;
         mainMenu.loginScreen.GetComponent<ScreenBack>().useCaller = true;
         mainMenu.AddUser();
    }

    public void Remove()
    {
        remove_active = !remove_active;
        removeIndicator.SetActive(remove_active);
    }
    
    public void ChangeView(bool left)
    {
        int prev = element_index;
        
        if (left) element_index -= 2;
        else element_index += 2;

        // Clamps to the last item rather than the last full page. With 4 users, moving right from
        // index 2 lands on 3 and shows one row, and moving left from there reaches 1.
        if (element_index >= database.Count) element_index = database.Count - 1;
        
        if (element_index < 0) element_index = 0;
        
        if (prev != element_index) ReDraw();
    }
} 
