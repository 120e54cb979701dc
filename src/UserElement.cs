/*
 * A user row that shows the username and, when clicked, passes its User back to the UserMenu it
 * was linked to.
 */
using UnityEngine;

public class UserElement : MonoBehaviour 
{ 
    [SerializeField] private MyText name;
    [SerializeField] private UserMenu menu;
    [SerializeField] private User user;

    public void Link(UserMenu menu, User user)
    {
        this.menu = menu;
        this.user = user;
        name.text = user.username;
    }

    public void Select()
    {
        menu.Select(user);
    }
} 
