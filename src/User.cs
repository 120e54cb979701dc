/*
 * Serializable account record whose CheckRootPass compares a root password against root_pass.
 */
using System;
using UnityEngine;

[Serializable]
public class User : DatabaseElement
{
    public string subus_id; 
    public string username;             //Username for login
    public string password;             //Password
    public string name_surname;         //full name
    public string email;                //e-mail
    public bool teacher;
    public string root_pass;
    public string expire;


    public User()
    {
    }

    public bool CheckRootPass(string pass) {
        // root_pass needs at least three colon-separated parts. pass plus parts[1] goes through
        // Cypher.SHA1, that result plus parts[2] goes through Cypher.MD5, and the outcome must
        // equal parts[0].
        string[] parts = root_pass.Split(new string[] { ":"}, StringSplitOptions.None);
        string hash_pass = Cypher.SHA1(pass + parts[1]);
        string res = Cypher.MD5(hash_pass + parts[2]);
        return parts[0] == res;
    }
}
