/*
 * Moves the player transform toward a destination in a coroutine and drives its Animator, while a
 * shadow panel copies the player's position every frame. SetDestination's return path reads the
 * movement_dir that SetDirection stores. Start must have cached the Animator before either of them
 * runs. Outside intermission, movement halts and the animation freezes while the game is paused.
 */
using UnityEngine;
using System.Collections;

public class PlayerMovement : MonoBehaviour
{
    [SerializeField]
    private float time_step = 0.01f;
    private Animator anim;
    private Vector3 destPos;
    private bool _intermission_mode;
    private bool _moving;
    [SerializeField]
    private float movement_time;
    private WaitForSeconds wait;
    private Direction movement_dir;
    private string current_animation;
    [SerializeField]
    private Transform shadowPanel;

    public bool moving
    {
        get
        {
            return _moving;
        }
    }

    [SerializeField]
    private Transform player;

    // Use this for initialization
    void Start()
    {
        wait = new WaitForSeconds(time_step);
        _moving = false;
        anim = player.gameObject.GetComponent<Animator>();
    }

    void Update() {
        shadowPanel.position = player.position;
    }

    public void EnterIntermission() {
        _intermission_mode = true;
        anim = player.gameObject.GetComponent<Animator>();
    }

    IEnumerator Move(bool goBack)
    {
        _moving = true;
        // Stops once within 0.2 units instead of waiting for an exact match, then snaps to destPos
        // below.
        while (Vector3.Distance(player.position, destPos) > 0.2f)
        {
            if (_intermission_mode)
            {
                player.position = Vector3.MoveTowards(player.position, destPos, time_step / movement_time);
                yield return wait;
            }
            else
            {
                if (!GameManager.Instance.isGamePaused)
                {
                    anim.speed = 1;
                    player.position = Vector3.MoveTowards(player.position, destPos, time_step / movement_time);
                }
                else {
                    // While paused the position does not change and the animation is frozen, but
                    // the loop keeps polling.
                    anim.speed = 0;
                }
                yield return wait;
            }
        }
        player.position = destPos;
        if (goBack) 
        {
            anim.Play("Idle");
        }
        else{
            // A forward move ends with the animation frozen on its current pose rather than
            // switched to Idle.
            anim.speed = 0;
        }
        _moving = false;
    }

    public void SetDirection(Direction dir) {
        // Adds two to the direction value and wraps it within 0 to 3. The switch then turns each
        // result into a Y rotation in 90-degree steps.
        movement_dir = (Direction)(((int)dir + 2) % 4);
        switch(movement_dir){
            case Direction.UP:
                player.localRotation = Quaternion.Euler(0f, 0f, 0f);
            break;

            case Direction.RIGHT:
                player.localRotation = Quaternion.Euler(0f, 90f, 0f);
            break;

            case Direction.DOWN:
                player.localRotation = Quaternion.Euler(0f, 180f, 0f);
            break;

            case Direction.LEFT:
                player.localRotation = Quaternion.Euler(0f, 270f, 0f);
            break;
        }
        anim.SetTrigger("Move");
    }

    public void SetDestination(Vector3 pos, bool goBack = false)
    {
        destPos = pos;
        if (goBack)
        {
            // Moves the player to its position mirrored along the movement_dir axis (z for UP and
            // DOWN, x for RIGHT and LEFT) before it walks to pos. For example, z = 4 becomes z =
            // -4.
            Vector3 entryPos = player.position;
           
            switch(movement_dir){
                case Direction.UP:
                    entryPos.z = -entryPos.z;player.localRotation = Quaternion.Euler(0f, 0f, 0f);
                break;
                
                case Direction.RIGHT:
                    entryPos.x = -entryPos.x;
                    player.localRotation = Quaternion.Euler(0f, 90f, 0f);
                break;

                case Direction.DOWN:
                    entryPos.z = -entryPos.z;
                    player.localRotation = Quaternion.Euler(0f, 180f, 0f);
                break;

                case Direction.LEFT:
                    entryPos.x = -entryPos.x;
                    player.localRotation = Quaternion.Euler(0f, 270f, 0f);
                break;
            }

            anim.Play("Move");
            player.position = entryPos;
            anim.speed = 1;
        }
        StartCoroutine(Move(goBack));
    }
}
