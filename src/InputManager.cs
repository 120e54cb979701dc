/*
 * Turns arrow keys and clicks or taps into one-shot flags, one per direction, each frame while
 * inputPaused is false. GameManager's MainCycle reads them through DirectionSelected, which clears
 * each flag as it reports it. Taps choose a direction by the screen triangle they land in and are
 * recorded only while the timer runs. Keys are recorded at any time but reported only while it
 * runs.
 */
using UnityEngine;

using UnityEngine.UI;

public class InputManager : MonoBehaviour
{
    GameManager gm;
    public RectTransform pauseButton;
    /// <summary>
    /// One flag per direction for taps and one for keys; each sensing call leaves at most one flag
    /// true in its array.
    /// </summary>
    private bool[] swiped;
    private bool[] key_down;
    public TimerBar timer;
    public bool inputPaused = false;
    private static InputManager instance = null;

    public static InputManager Instance
    {
        get
        {
            if (instance == null)
            { instance = FindObjectOfType<InputManager>(); }
            return instance;
        }
    }

    void Awake()
    {
        //Singleton
        instance = FindObjectOfType<InputManager>();
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        instance = this;

        gm = GameManager.Instance;
        swiped = new bool[(int)Direction.NUMBER_OF_DIRECTIONS];
        key_down = new bool[(int)Direction.NUMBER_OF_DIRECTIONS];
        for (int i = 0; i < (int)Direction.NUMBER_OF_DIRECTIONS; i++)
        {
            swiped[i] = false;
            key_down[i] = false;
        }
    }

    void Update()
    {
        if (!inputPaused)
        {
            DetectKeyDown();
            TouchDetection();
        }
    }

    void SwipeSensing(Direction dir)
    {
        if (timer.started)
        {
            for (int i = 0; i < (int)Direction.NUMBER_OF_DIRECTIONS; i++)
            {
                if (i != (int)dir)
                {
                    swiped[i] = false;
                }
                else
                {
                    swiped[i] = true;
                }
            }
        }
    }

    /// <summary>
    /// Keeps only the latest key. A key pressed while the timer is stopped stays latched and is
    /// reported once the timer starts again.
    /// </summary>
    void KeySensing(Direction dir)
    {
        for (int i = 0; i < (int)Direction.NUMBER_OF_DIRECTIONS; i++)
        {
            if (i != (int)dir)
            {
                key_down[i] = false;
            }
            else
            {
                key_down[i] = true;
            }
        }
    }

    /// <summary>
    /// For the same direction the tap flag is checked first, and each call clears at most one flag.
    /// </summary>
    public bool DirectionSelected(Direction dir)
    {
        if (!timer.started)
        {
            return false;
        }

        if (swiped[(int)dir])
        {
            swiped[(int)dir] = false;
            return true;
        }
        if (key_down[(int)dir])
        {
            key_down[(int)dir] = false;
            return true;
        }
        return false;
    }

    /// <summary>
    /// One key per frame; if several go down together, UP, RIGHT, DOWN and LEFT is the order of
    /// preference.
    /// </summary>
    void DetectKeyDown()
    {
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            KeySensing(Direction.UP);
        }
        else if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            KeySensing(Direction.RIGHT);
        }
        else if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            KeySensing(Direction.DOWN);
        }
        else if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            KeySensing(Direction.LEFT);
        }
    }

    void TouchDetection()
    {
        if (timer.started && Input.GetMouseButtonDown(0))
        {
            // Clicks on the pause button are not turned into a direction.
            if (RectTransformUtility.RectangleContainsScreenPoint(pauseButton, Input.mousePosition))
            {
                Debug.Log("Pause clicked");
            }
            else
            {
                // Subtracting 0.5 puts the screen centre at zero. A tap at viewport (0.9, 0.6)
                // becomes (0.4, 0.1), which is not above y = x but is above y = -x, so it gives
                // RIGHT.
                Vector3 position = Camera.main.ScreenToViewportPoint(Input.mousePosition) - new Vector3(0.5f, 0.5f, 0.0f);
                // Splits the screen along its two diagonals into four triangles around the centre.
                // In viewport units the corner-to-corner diagonals are y = x and y = -x on any
                // screen.
                if (position.y > position.x)
                {
                    if (position.y > -position.x)
                    {
                        SwipeSensing(Direction.UP);
                    }
                    else
                    {
                        SwipeSensing(Direction.LEFT);
                    }
                }
                else
                {
                    if (position.y > -position.x)
                    {
                        SwipeSensing(Direction.RIGHT);
                    }
                    else
                    {
                        SwipeSensing(Direction.DOWN);
                    }
                }
            }
        }
    }
}
