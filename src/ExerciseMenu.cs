/*
 * Lets the player toggle arithmetic operators, tinting each button and icon to show selection. The
 * forward button is enabled only while at least one operator is selected. Forward packs the
 * selected operators, in enum order, into an array and passes it to MainMenu.FixOperators.
 * Selection state is reset in both Awake and Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExerciseMenu : MonoBehaviour
{
    public MainMenu mainMenu;

    public Button forward;

    public bool[] op_selected;

    public Image[] buttons;

    public Color selected_color;

    public Color selected_icon_color;

    public Color default_color;

    public Color default_icon_color;

    public MyText[] icons;

    /// <summary>
    /// True if any entry is set; it scans the whole array with no early exit.
    /// </summary>
    private bool oneSelected
    {
        get
        {
            bool result = false;
            foreach (bool selected in op_selected)
            {
                if (selected)
                {
                    result = true;
                }
            }
            return result;
        }
    }

    private void Awake()
    {
        // Sized by the enum's count member. buttons and icons must have at least that many
        // entries, indexed by operator value.
        op_selected = new bool[(int)Operators.NUMBER_OF_OPERATORS];
        forward.interactable = false;
        for (int i = 0; i < (int)Operators.NUMBER_OF_OPERATORS; i++)
        {
            op_selected[i] = false;
            buttons[i].color = default_color;
            icons[i].color = default_icon_color;
        }
    }

    private void Start()
    {
        op_selected = new bool[(int)Operators.NUMBER_OF_OPERATORS];
        forward.interactable = false;
        for (int i = 0; i < (int)Operators.NUMBER_OF_OPERATORS; i++)
        {
            op_selected[i] = false;
            buttons[i].color = default_color;
            icons[i].color = default_icon_color;
        }
    }

    public void ToggleSum()
    {
        Toggle(Operators.SUM);
    }

    public void ToggleDiff()
    {
        Toggle(Operators.DIFF);
    }

    public void ToggleMult()
    {
        Toggle(Operators.MULTI);
    }

    public void ToggleDiv()
    {
        Toggle(Operators.DIVS);
    }

    private void Toggle(Operators op)
    {
        op_selected[(int)op] = !op_selected[(int)op];
        // Recomputed after each toggle, so deselecting the last operator disables forward.
        forward.interactable = oneSelected;
        if (op_selected[(int)op])
        {
            buttons[(int)op].color = selected_color;
            icons[(int)op].color = selected_icon_color;
        }
        else
        {
            buttons[(int)op].color = default_color;
            icons[(int)op].color = default_icon_color;
        }
    }

    public void Forward()
    {
        if (!oneSelected)
        {
            return;
        }
        // Counts the selections first so the result array has no empty slots.
        int count = 0;
        foreach (bool selected in op_selected)
        {
            if (selected)
            {
                count++;
            }
        }
        Operators[] ops = new Operators[count];
        int added = 0;
        // Example: with indices 0 and 3 selected, count is 2 and ops becomes {(Operators)0,
        // (Operators)3}.
        for (int i = 0; i < (int)Operators.NUMBER_OF_OPERATORS; i++)
        {
            if (op_selected[i])
            {
                ops[added] = (Operators)i;
                added++;
                Debug.Log("Added :" + (Operators)i);
                // Stops scanning once every selected operator has been placed.
                if (added == count)
                {
                    break;
                }
            }
        }
        mainMenu.FixOperators(ops);
    }
}
