/*
 * Fills a popup of up to two lines with message and button text at the given font sizes, and
 * destroys the popup when it is closed.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUpMessage : MonoBehaviour {

    [SerializeField]
    private Button ok_button;
    [SerializeField]
    private MyText text;   // Text of the popup window
    [SerializeField]
    private MyText text_2;
    [SerializeField]
    private MyText ok_text;
    [SerializeField]
    private string message;
    [SerializeField]
    private string ok_message;

    public void SetText(string message, int message_size, string ok_message, int ok_size)
    {
        this.GetComponent<Canvas>().worldCamera = Camera.main;
        this.GetComponent<Canvas>().sortingLayerName = "MostMostFront";
        this.message = message;
        this.ok_message = ok_message;
        // Only the text before the first line break and the text right after it are shown; any
        // further lines are dropped.
        if (message.Contains("\n")) {
            string[] sep = message.Split(new string[]{"\n"}, System.StringSplitOptions.None);
            text.text = sep[0];
            text.fontSize = message_size;
            text_2.text = sep[1];
            text_2.fontSize = message_size;
        }
        else
        {
            text.text = message;
            text.fontSize = message_size;
            // A single-line message hides the second text object.
            text_2.gameObject.SetActive(false);
        }
        ok_text.text = ok_message;
        ok_text.fontSize = ok_size;
    }

    public void Close()
    {
        // DestroyImmediate removes the popup within this call rather than at the end of the frame.
        DestroyImmediate(gameObject);
    }
}
