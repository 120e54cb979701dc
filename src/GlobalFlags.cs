/*
 * Keeps app-wide license and version state. On Awake it records the previous and current version
 * strings in FileHandler, then restores the license from a stored "Expire Date". An expired date
 * is deleted, an unexpired one is checked by logging in the stored activation account, and a
 * missing one leaves the license off. ActivateLim and DisactivateLim change the in-memory fields
 * and the stored key together, while ToggleLim flips only the in-use flag and never the
 * activation.
 */
using System;
using UnityEngine;

public class GlobalFlags : Singleton<GlobalFlags> 
{ 
    /// <summary>
    /// The Inspector value is replaced in every branch of Awake. After that it is the in-use flag
    /// that ToggleLim flips, while _lim_activated says whether a license exists at all.
    /// </summary>
    [SerializeField] private bool _lim;
    private bool _lim_activated;
    public bool LIM 
    { 
        get { return _lim; }
    }
    public bool LIM_Activated
    {
        get { return _lim_activated; }
    }

    private DateTime _expire;
    public DateTime expireDate
    {
        get { return _expire; }
    }

    public string version
    {
        get { return "1.8" + version_minor; }
    }

    private string version_minor
    {
        get { return ".1"; }
    }

    public string last_compatible_version
    {
        get { return "0"; }
    }

    void Awake()
    {
        Debug.Log("Global Awake");
        // Copies the previous run's version to "Old Version" before overwriting it. Reversing
        // these two lines would make both keys hold the current version.
        if (FileHandler.HasKey("Version")) FileHandler.SetString("Old Version", FileHandler.GetString("Version"));
        FileHandler.SetString("Version", version);
        
        if (FileHandler.HasKey("Expire Date"))
        {
            _expire = JSONHandler.StringToDate(FileHandler.GetString("Expire Date"));
            _lim_activated = !isExpired();
            _lim = _lim_activated;
            if (isExpired()) //If expired
            {
                FileHandler.DeleteKey("Expire Date");
                Debug.Log("License expired");
            }
            else
            {
                User active = NetworkManager.Instance.u_reg.GetUserBySubID(FileHandler.GetString("Activation Account ID"));
                NetErrors err = NetErrors.NONE;
                
                // Only a failed login that reports NetErrors.NONE deactivates the license. A
                // failure with any other error code leaves it active.
                if (!NetworkManager.Instance.Login(active, out err, true))
                {
                    if (err == NetErrors.NONE)
                    {
                       DisactivateLim();
                       Debug.Log("No longer valid");
                    }
                }
                else
                {
                    Debug.Log("License Valid");
                }
                
            }
        }
        else
        {
            Debug.Log("No expire");
            _lim = false;
            _lim_activated = false;
        }
        
        // Reading the instance runs LevelManager's getter after the flags above are set; the value
        // itself is not used.
        var temp = LevelManager.Instance;
    }

    public bool isExpired()
    {
        // The comparison is strict, so on the expiry day itself the license is still valid and it
        // expires the next day.
        if (DateTime.Today > expireDate) return true;
        return false;
    }

    public bool CheckVersionCompatible()
    {
        return true; 
    }
    
    public void ActivateLim(DateTime date)
    {
        _expire = date;
        FileHandler.SetString("Expire Date", JSONHandler.DateToString(date));
        Debug.Log("New Expire Date: " + JSONHandler.DateToString(date));
        _lim_activated = true;
        _lim = true;
    }
    public void DisactivateLim()
    {
        FileHandler.DeleteKey("Expire Date");
        // A fixed past date, so isExpired reports true after deactivation.
        _expire = new DateTime(2000, 4, 1);
        _lim = false;
        _lim_activated = false;
    }

    public void ToggleLim()
    {
        // Has no effect without an activation, so through this method LIM can become false while
        // LIM_Activated stays true, but never the reverse.
        if (LIM_Activated) _lim = !_lim;
    }
} 
