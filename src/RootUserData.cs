using System;
using UnityEngine;

/// <summary>
/// Parsed from the getRootPass reply; user_id is compared with User.id.
/// </summary>
[Serializable]
public class RootUserData
{
    public string user_id;
    public string root_pass;
}
