/*
 * Keeps the list of known users, loaded from the "Users" entry through JSONHandler when that entry
 * exists. Registration is tested by id, while CheckReplace and GetUserBySubID match on subus_id.
 * Only ForgetUser writes to storage itself; after AddUser or CheckReplace the caller must persist
 * the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class UserRegister  {
    [SerializeField]
    private List<User> users;

    public UserRegister()
    {
        if (FileHandler.HasKey("Users"))
        {
            users = JSONHandler.GetUsers();
        }
        else
        {
            users = new List<User>();
        }
    }

    public List<User> GetUsers
    {
        get
        {
            // Returns the internal list itself, so changes made through it alter the register.
            return users;
        }
    }

    public int UsersCount
    {
        get
        {
            return users.Count;
        }
    }

    public bool UserRegistered(User user)
    {
        bool found = false;
        foreach (User u in users)
        {
            if (u.id == user.id)
            {
                found = true;
                break;
            }
        }
        return found;
    }

    public void ForgetUser(User user) {
        if (UserRegistered(user)) {
            users.Remove(user);
            // Removing the last user deletes the stored key, so the next construction takes the
            // empty-list branch.
            if (users.Count > 0)
            {
                JSONHandler.WriteUsers(users);
            }
            else {
                FileHandler.DeleteKey("Users");
            }
        }
    }

    public void AddUser(User user)
    {
        if (!UserRegistered(user))
        {
            users.Add(user);
        }
    }

    public void CheckReplace(User user) {
        bool equal = false;
        foreach (User u in users)
        {
            if (u.subus_id == user.subus_id)
            {
                // Only password and root_pass are refreshed on an existing entry; its other fields
                // keep their old values.
                u.password = user.password;
                u.root_pass = user.root_pass;
                equal = true;
                break;
            }
        }
        if (!equal)
        {
            users.Add(user);
        }
    }

    public User GetUserBySubID(string id) {
        foreach (var u in users)
        {
            if (u.subus_id == id)
            {
                return u;
            }
        }
        return null;
    }

    public bool FindTeacher() {
        foreach (var u in users)
        {
            if (u.teacher)
            {
                return true;
            }
        }
        return false;
    }
}
