/*
 * Drives a patrolling enemy. It walks until a wall or a ledge makes it turn, and it jumps when the
 * stair detector is touched. Once made angry with a target, it runs toward that target and attacks
 * within five units on x. Update works in a fixed order: death check, calming down, jumping,
 * turning, then velocity and attack. Turn180 sets the Turning state, which the switch skips, so
 * velocity stays zero until the rotation ends.
 */
using UnityEngine;
using System.Collections;

public class BasicEnemyScript : EnemyScript
{
    public TriggerDetectorScript stairDetector;
    public TriggerDetectorScript playerDetector;
    public float angrySpeed;
    public float jumpPower;
    public Collider capsule;
    public bool isAttacking;
    private float distToGround;

    const float closeDistance = 5f;

    int runHash = Animator.StringToHash("Run");
    int walkHash = Animator.StringToHash("Walk");

    void Start()
    {
        // Half the capsule's height, read once. IsGrounded casts that far plus a 0.01 margin and
        // counts only floor or saw tags.
        distToGround = capsule.bounds.extents.y;
        shot.Stop();
    }

    void Update()
    {
        if (HPleft <= 0 && !isDead)
        {
            Die();
        }
        if (isDead)
        {
            return;
        }

        // Anger ends as soon as the detector holds no player. This also clears target, which the
        // code below reads only while isAngry.
        if (playerDetector.isEmpty && isAngry)
        {
            GetAngry(false, null);
        }

        if (!stairDetector.isEmpty && wallDetector.isEmpty && IsGrounded())
        {
            // Replaces only the vertical speed with jumpPower; the two-argument Vector3 keeps x
            // and sets z to 0.
            body.velocity = new Vector3(body.velocity.x, jumpPower);
        }

        if (isAngry)
        {
            if (state == EnemyState.MovingRight && target.transform.position.x < transform.position.x ||
                state == EnemyState.MovingLeft && target.transform.position.x > transform.position.x)
            {
                if (state != EnemyState.Turning)
                {
                    StartCoroutine(Turn180(state == EnemyState.MovingRight));
                }
            }
        }
        else
        {
            // While calm it turns at a wall or at a ledge. A ledge means no floor ahead while
            // grounded and no stairs to climb.
            if (!wallDetector.isEmpty || (floorDetector.isEmpty && IsGrounded() && stairDetector.isEmpty))
            {
                if (state != EnemyState.Turning)
                {
                    StartCoroutine(Turn180(state == EnemyState.MovingRight));
                }
            }
        }

        AnimatorStateInfo currentState = anim.GetCurrentAnimatorStateInfo(0);
        // Attacks start only while the animator is already in Run and no Attack coroutine is
        // holding isAttacking.
        bool isAbleToAttack = currentState.shortNameHash == runHash && !isAttacking;

        switch (state)
        {
            case EnemyState.MovingRight:
                body.velocity = new Vector3(isAngry ? angrySpeed : speed, body.velocity.y);
                if (isAngry)
                {
                    if (target.transform.position.x > transform.position.x && DistanceXtoTarget() && isAbleToAttack)
                    {
                        anim.CrossFade("Attack", 0.1f);
                        StartCoroutine(Attack());
                    }
                }
                break;
            case EnemyState.MovingLeft:
                body.velocity = new Vector3(-(isAngry ? angrySpeed : speed), body.velocity.y);
                if (isAngry)
                {
                    if (target.transform.position.x < transform.position.x && DistanceXtoTarget() && isAbleToAttack)
                    {
                        anim.CrossFade("Attack", 0.1f);
                        StartCoroutine(Attack());
                    }
                }
                break;
        }
    }

    bool DistanceXtoTarget()
    {
        return Mathf.Abs(transform.position.x - target.transform.position.x) < closeDistance;
    }

    IEnumerator Turn180(bool wasGoingRight)
    {
        state = EnemyState.Turning;
        body.velocity = new Vector3(0, 0);
        anim.CrossFade("Walk", 0.5f);
        float rotation = 0f;
        while (rotation < 180f)
        {
            // Rotates at turnSpeed degrees per second and trims the last step. With turnSpeed 100
            // and 0.25 s frames, seven steps give 175. The eighth would reach 200, so it is cut
            // from 25 to 5, ending at exactly 180.
            float delta = turnSpeed * Time.deltaTime;
            rotation += delta;
            if (rotation > 180f)
            {
                delta = delta - (rotation - 180f);
            }
            transform.Rotate(0f, delta, 0f);
            yield return new WaitForEndOfFrame();
        }
        state = wasGoingRight ? EnemyState.MovingLeft : EnemyState.MovingRight;
        if (isAngry)
        {
            anim.CrossFade("Run", 0.5f);
        }
    }

    public override void GetAngry(bool angryN, GameObject player)
    {
        isAngry = angryN;
        target = player;
        if (isAngry)
        {
            anim.CrossFade("Run", 0.5f);
        }
        else
        {
            anim.CrossFade("Walk", 0.5f);
        }
    }

    bool IsGrounded()
    {
        RaycastHit hit;
        return Physics.Raycast(transform.position, -Vector3.up, out hit, distToGround + 0.01f) && (hit.transform.tag == "floor" || hit.transform.tag == "saw");
    }

    IEnumerator Attack()
    {
        // isAttacking blocks a second attack for 0.2 s; the shot sound then plays 0.65 s later.
        isAttacking = true;
        yield return new WaitForSeconds(0.2f);
        isAttacking = false;
        shot.PlayDelayed(0.65f);
    }
}
