/*
 * Runs the boss-fight turns. BeginEncounter plays the monster roar and camera zoom. Each Move call
 * runs the explorer along an arc to one of three targets, then plays the attack exchange on the
 * monster and explorer animators, waiting on clip names or bools before it clears the busy flag.
 * isMoving stays true through either sequence, so callers poll it before the next Move.
 * CircleLerper turns the target positions into a circle in the XZ plane and moves between them by
 * angle.
 */
using UnityEngine;
using System.Collections;

public class BossCombat : MonoBehaviour
{
    public bool isPaused = false;

    [SerializeField] private Animator explorer;
    [SerializeField] private Animator monster;
    [SerializeField] private Animator camera;
    [SerializeField] private Transform[] targets;

    private bool _moving = false;

    private int old_target = 1;
    [SerializeField] private float movement_time = 1f;

    private bool _hp_now = false;

    private CircleLerper clp;

    public bool isMoving
    {
        get
        {
            return _moving;
        }
    }

    /// <summary>
    /// Read-once flag: true once after each explorer move finishes, even one where the explorer
    /// stays put, then false until the next move.
    /// </summary>
    public bool hpChangeMoment
    {
        get
        {
            if (_hp_now)
            {
                _hp_now = false;
                return true;
            }
            else
                return false;
        }
    }

    public void Awake()
    {
        // Builds the arc from the targets and starts the explorer on the middle one, index 1.
        clp = new CircleLerper(targets[0].localPosition, targets[1].localPosition, targets[2].localPosition);
        explorer.transform.localPosition = targets[1].localPosition;
        old_target = 1;
    }

    public void BeginEncounter()
    {
        StartCoroutine("EncounterBeginning");
    }


    IEnumerator EncounterBeginning()
    {
        _moving = true;
        monster.SetTrigger("Roar");
        yield return new WaitForSeconds(1f);
        camera.SetTrigger("Zoom");
        yield return new WaitUntil(() => camera.GetCurrentAnimatorClipInfo(0)[0].clip.name == "CameraStop");
        _moving = false;
    }

    public void Move(Direction target, Direction correct_direction, bool timeout, bool correct, bool halflife, bool dead, bool player_dead)
    {
        // Direction values are shifted down by one to index targets, so the first direction maps
        // to targets[0].
        StartCoroutine(MoveCycle((int)target-1, (int)correct_direction-1, timeout, correct, halflife, dead, player_dead));
    }

    IEnumerator MoveCycle(int targetid, int correct_target, bool timeout, bool correct, bool halflife, bool dead, bool player_dead)
    {
        _moving = true;
        if (timeout)
        {
            Debug.Log(old_target + "  " + correct_target);
            // On timeout the explorer is pushed off the correct target (0 or 2 go to 1, 1 goes to
            // 0) or left where it stands, so for targets 0–2 it always ends somewhere other than
            // correct_target.
            if (old_target == correct_target)
            {
                switch (old_target)
                {
                    case 0:
                        targetid = 1;
                        break;
                    case 1:
                        targetid = 0;
                        break;
                    case 2:
                        targetid = 1;
                        break;
                }
            }
            else {
                targetid = old_target;
            }
        }

        yield return StartCoroutine(MoveExplorer(targetid));
        // The monster attack is keyed by the correct target index and cleared to -1 only after the
        // explorer's reaction is set 1.5 s later.
        monster.SetInteger("Attack", correct_target);
        monster.SetBool("Correct", correct);
        yield return new WaitForSeconds(1.5f);
        explorer.SetBool("Correct", correct);
        if (player_dead && !correct)
        {
            explorer.SetBool("Death", true);
        }
        explorer.SetBool("Attack", true);
        if (correct)
        {
            camera.SetTrigger("Flare");
        }
        monster.SetInteger("Attack", -1);
        if (dead && correct)
        {
            monster.SetBool("Dead", true);
            // Ended is raised by a state-exit behaviour on the monster's animator; a second after
            // that the monster is frozen.
            yield return new WaitUntil(() => monster.GetBool("Ended"));
            yield return new WaitForSeconds(1f);
            monster.speed = 0;
        }
        else if (player_dead && !correct)
        {
            yield return new WaitUntil(() => explorer.GetCurrentAnimatorClipInfo(0)[0].clip.name == "DeathPosition");
            yield return new WaitForSeconds(1f);
        }
        else
        {
            yield return new WaitUntil(() => monster.GetCurrentAnimatorClipInfo(0)[0].clip.name == "Idle");
        }

        if (halflife)
        {
            // HalfLife is set only after the turn's waits, so it takes effect once the exchange
            // has played out.
            monster.SetBool("HalfLife", true);
        }

        _moving = false;
    }

    IEnumerator MoveExplorer(int targetid)
    {
        float t = 0;
        if (old_target != targetid)
        {
            explorer.SetTrigger("Run");
            // Distance is an angle in radians, so the loop ends once within 0.02 rad of the
            // target.
            while (clp.Distance(explorer.transform.localPosition, targets[targetid].localPosition) > 0.02f)
            {
                // A jump between targets 0 and 2 advances t at half rate. Lerp starts from the
                // current position each frame with a growing, clamped t, so motion eases out and
                // snaps home when t hits 1: with movement_time 1, at most 1 s to a neighbour, 2 s
                // to the far target.
                if (Mathf.Abs(targetid - old_target) == 2)
                {
                    t += 0.5f*Time.deltaTime/movement_time;
                }
                else
                {
                    t += Time.deltaTime/movement_time;
                }
                explorer.transform.localPosition = clp.Lerp(explorer.transform.localPosition, targets[targetid].localPosition, t);
                explorer.transform.localRotation = clp.GetOrientation(explorer.transform.localPosition, targetid-old_target);
                yield return null;
            }
            // Once there, the explorer takes the target's own rotation in place of the arc facing.
            explorer.transform.localRotation = targets[targetid].localRotation;
            explorer.SetTrigger("Stop");
        }
        old_target = targetid;
        _hp_now = true;
    }
}


public class CircleLerper
{
    private Vector3 q;
    private float r;

    public CircleLerper(Vector3 p1, Vector3 p2, Vector3 p3)
    {
        // The centre q sits r from p2 along z, so p2 lies on the circle; r comes from the XZ
        // offset between p1 and p2, and all heights are dropped.
        float s = Mathf.Atan2(p2.z-p1.z-p1.x+p2.x, p1.x-p2.x);
        r = (p1.x-p2.x)/Mathf.Cos(s);
        q = new Vector3(p2.x, 0, p2.z+r);
    }

    public float GetIndex(Vector3 p)
    {
        // Angle of p around q in the XZ plane, in radians from -π to π.
        return Mathf.Atan2(p.z-q.z, p.x-q.x);
    }

    public Vector3 GetPoint(float t)
    {
        // Inverse of GetIndex; the result's y is 0, so positions set from it lose their height.
        return new Vector3(r*Mathf.Cos(t), 0, r*Mathf.Sin(t)) +q;
    }

    /// <summary>
    /// Interpolates the angle, not the point, so the path follows the arc; Mathf.Lerp clamps t to
    /// 0–1.
    /// </summary>
    public Vector3 Lerp(Vector3 a, Vector3 b, float t)
    {
        float ta = GetIndex(a);
        float tb = GetIndex(b);
        float tc = Mathf.Lerp(ta, tb, t);
        Vector3 point = GetPoint(tc);

        return point;
    }

    public float Distance(Vector3 a, Vector3 b)
    {
        float ta = GetIndex(a);
        float tb = GetIndex(b);
        return Mathf.Abs(ta-tb);
    }

    public Quaternion GetOrientation(Vector3 p, int dir)
    {
        float angle = GetIndex(p);
        // Mathf.Sign gives 1 for 0, so dir 0 takes the second branch. The two yaws are the
        // circle's opposite tangents: at angle 0, yaw 0 for negative dir, 180 otherwise.
        float sign = Mathf.Sign(dir);
        
        if (sign < 0)
        {
            return Quaternion.Euler(0, -angle*Mathf.Rad2Deg, 0);
        }
        else
        {
            return Quaternion.Euler(0, 180 - angle*Mathf.Rad2Deg , 0);
        }
    }
}
