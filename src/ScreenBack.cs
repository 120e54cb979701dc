using UnityEngine;

/// <summary>
/// Back button of a menu screen: hides this screen and shows the caller when useCaller is set, else
/// the alternative screen when useAlternative is set, else the previous screen.
/// </summary>
public class ScreenBack : MonoBehaviour
{
    public GameObject caller;
    public bool useCaller;
    public bool useAlternative;
    public GameObject alternative;
    public GameObject previous;

    public void Back()
    {
        gameObject.SetActive(false);
        if (useCaller)
        {
            caller.SetActive(true);
        }
        else if (useAlternative)
        {
            alternative.SetActive(true);
        }
        else
        {
            previous.SetActive(true);
        }
    }
}
