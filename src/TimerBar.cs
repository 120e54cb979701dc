/*
 * Runs a countdown bar in fixed steps once started, sliding the bar across its frame and flashing
 * in the last 5 seconds. LinkTimeOut sets the callback and orientation, Init sets the duration and
 * sizes the bar, and SetState starts or stops counting. Reset rewinds the current countdown while
 * adding it to a running total.
 */
using UnityEngine;

public class TimerBar : MonoBehaviour
{
    public delegate void TimeOutAction();

    public RectTransform frame;
    public RectTransform bar;

    public Flashing flash;

    private TimeOutAction time_out;

    private float total_time;
    private bool _started;

    public bool started
    {
        get { return _started; }
    }

    private float elapsed_time;
    private float _total_elapsed;

    public float timeLeft
    {
        get { return total_time - elapsed_time; }
    }

    public float totalElapsed
    {
        get { return _total_elapsed; }
    }

    public float normalTimeLeft
    {
        get { return timeLeft / total_time; }
    }
    
    private bool horizontal_timer;

    void Awake()
    {
        _total_elapsed = 0;
        // Starts at 1 so normalTimeLeft does not divide by zero before Init.
        total_time = 1f;
        elapsed_time = 0;
        _started = false;
    }

    void Start()
    {
    }
    
    void FixedUpdate()
    {
        if (started)
        {
            elapsed_time += Time.fixedDeltaTime;
            if (elapsed_time >= total_time)
            {
                // Nothing here stops the timer, so the callback fires on every fixed step while it
                // is started and past the limit, until SetState(false) or Reset is called.
                if (time_out != null) time_out();
            }
            MoveBar();
            // Flashes when under 5 seconds remain and the fractional part is under 0.1, which is
            // while timeLeft falls from 4.1 to 4.0, from 3.1 to 3.0, and so on. At a 0.02 s step
            // that is about five calls per second.
            if (timeLeft <= 5f && timeLeft % 1 < .1f) flash.Flash(0.2f, 0.8f);
        }
    }
    
    private void ScaleBar()
    {
        float length;
        Vector2 newSize;
        if (horizontal_timer)
        {
            length = (total_time - elapsed_time) * frame.rect.width / total_time;
            newSize = new Vector2 (length, frame.rect.height);
        }
        else
        {
            length = (total_time - elapsed_time) * frame.rect.height / total_time;
            newSize = new Vector2(length, frame.rect.width);
        }
        bar.sizeDelta = newSize;
    }

    private void MoveBar()
    {
        float offset;
        Vector2 newPos;
        if (horizontal_timer)
        {
            // Starts half a frame width to the left and slides one frame width over the duration:
            // width 200, total 10 and elapsed 5 give -100 - 100 = -200.
            offset = -frame.rect.width * .5f - elapsed_time * frame.rect.width / total_time;
            newPos = new Vector2(offset, 0);
        }
        else
        {
            offset = -elapsed_time * frame.rect.height / total_time;
            newPos = new Vector2(0, offset);
        }
        bar.localPosition = newPos;
    }

    public void LinkTimeOut(TimeOutAction action, bool horizontal = true)
    {
        // Adds to any earlier callback rather than replacing it. The orientation set here is read
        // by ScaleBar, so call this before Init.
        time_out += action;
        this.horizontal_timer = horizontal;
    }

    public void Init(float time)
    {
        total_time = time;
        ScaleBar();
    }

    public void SetState(bool state)
    {
        _started = state;
    }

    public void Reset()
    {
        // Keeps the finished countdown in totalElapsed and moves the bar back, but does not
        // rescale the bar or change started.
        _total_elapsed += elapsed_time;
        elapsed_time = 0;
        MoveBar();
    }
}
