/*
 * Moves a flying enemy that either chases the player, when it is a wall enemy, or heads for a
 * light stone that is not fully healed. Every fifth frame Update refreshes the target, faces it,
 * probes for obstacles with CheckPlatforms and derives a FlyingState. When that state differs from
 * lastState, MakeDecision stops the running movement coroutine and starts the one for the new
 * state. Each coroutine moves the Rigidbody2D once per fixed update while state still matches, so
 * changing state ends it. The grounded and hit flags from CheckPlatforms are read by both Update
 * and MoveHorizontal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlyingEnemyController : EnemyControllerBase
{
    private FlyingState state;
    /// <summary>
    /// Starts as NoAction so the first state set by the target check differs from it and triggers a
    /// decision.
    /// </summary>
    private FlyingState lastState = FlyingState.NoAction;
    private bool isGrounded;
    private bool isRightHit;
    private bool isLeftHit;
    private int movingDirection;
    /// <summary>
    /// The single movement coroutine currently running; MakeDecision stops it before starting
    /// another.
    /// </summary>
    private Coroutine lastCoroutine;
    /// <summary>
    /// Reused buffer of light stones that are not yet fully healed, rebuilt by
    /// CollectLightStoneTransforms.
    /// </summary>
    private List<Transform> lightStoneTransformList = new List<Transform>();
    private Rigidbody2D body;
    private LightStoneContainerController lightStoneContainer;
    private GameObject lightStoneContainerObject;




    void Awake()
    {
        this.enemyAnimator = new EnemyAnimator(this.GetComponent<Animator>());
        this.enemyProperties = new EnemyProperties();
        this.body = this.GetComponent<Rigidbody2D>();
        this.PlatformCollider = this.GetComponent<BoxCollider2D>();
    }


    void Start()
    {
        // SetWalkSpeed sets the fly speed and SetMoveSpeed the animator's move speed, both 1.5.
        currentWalkSpeed = 1.5f;
        this.enemyAnimator.WalkSpeed = 1.4f;
        SetWalkSpeed(currentWalkSpeed);
        this.enemyProperties.Name = this.transform.name;
        this.spriteRenderers = this.transform.GetAllComponents<SpriteRenderer>().ToArray();
        SetMoveSpeed(currentWalkSpeed);
    }



    /// <summary>
    /// Targeting, facing and platform checks run only every fifth frame to keep the per-frame cost
    /// low; burning and the death check run every frame.
    /// </summary>
    void Update()
    {
        if (Time.frameCount % 5 == 0)
        {
            CheckTargetTransformIsAvaible();

            // While patrolling, facing is left to MoveHorizontal; otherwise it follows the target
            // with a 0.1 dead zone.
            if (this.targetTransform != null && this.state != FlyingState.MoveHorizontal)
            {
                if (targetTransform.position.x - this.transform.position.x <= -0.1f)
                {
                    this.transform.localScale = new Vector3(-1, 1, 1);
                }
                else if (targetTransform.position.x - this.transform.position.x >= 0.1f)
                {
                    this.transform.localScale = new Vector3(1, 1, 1);
                }
            }

            if (Time.frameCount % 5 == 0 && !this.wallEnemy)
            {
                // These rules run after the target check and may override its MoveTarget in the
                // same pass, so MakeDecision sees only the final state.
                CheckPlatforms();

                // Touching ground starts a patrol unless the last decision was a drop. After a
                // drop, MoveVertical sets MoveTarget itself; lastState is still MoveVertical, so
                // this rule does not fire and MakeDecision starts MoveTarget.
                if (isGrounded && this.lastState != FlyingState.MoveVertical)
                {
                    this.state = FlyingState.MoveHorizontal;
                }

                // Leaving the ground while patrolling starts a drop.
                if (!isGrounded && lastState == FlyingState.MoveHorizontal)
                {
                    this.state = FlyingState.MoveVertical;
                }

                if (isGrounded && lastState == FlyingState.MoveHorizontal)
                {
                    if (isLeftHit || isRightHit) // có vật cản
                    {
                        this.state = FlyingState.MoveHorizontal;
                    }
                }
            }

            // A decision is made only on a change of state and only with a target, so the running
            // coroutine is not restarted on every fifth frame.
            if (this.lastState != state && this.targetTransform != null)
            {
                MakeDecision();
            }
        }

        // Fire damage and the death check run on every frame, outside the fifth-frame gate.
        if (this.isFireDamageOverTimeEnabled) this.ApplyFireDamage();

        // Once dead, OnDeathAnimationFinish is called on each frame on which deathEffect is not
        // playing.
        if (enemyAnimator.IsDead && !deathEffect.isPlaying) OnDeathAnimationFinish();
    }

    void CheckTargetTransformIsAvaible()
    {
        if (this.targetTransform == null)
        {
            // A wall enemy targets the player and is put into MoveTarget even when no player info
            // exists yet.
            if (this.wallEnemy)
            {
                if (GameManager.Instance.PlayerInfo != null)
                {
                    this.targetPlayerController = GameManager.Instance.PlayerInfo.PlayerController;
                    this.targetTransform = this.targetPlayerController.transform;
                }

                this.state = FlyingState.MoveTarget;
            }
            else
            {
                CollectLightStoneTransforms();

                // Random.Range with int bounds excludes the upper bound, so every unhealed stone
                // can be picked; with none, the target stays null and the search repeats on the
                // next check.
                if (this.lightStoneTransformList.Count > 1)
                {
                    this.targetTransform = this.lightStoneTransformList[UnityEngine.Random.Range(0, lightStoneTransformList.Count)];
                }
                else if (this.lightStoneTransformList.Count > 0)
                {
                    this.targetTransform = this.lightStoneTransformList[0];
                }

                this.state = FlyingState.MoveTarget;
            }
        }
        else
        {
            // A stone target is dropped once fully healed. The refreshed list holds only unhealed
            // stones, so any new pick is another stone; with none left, the healed stone stays the
            // target.
            if(!this.wallEnemy)
            {
                LightStoneController lightStoneController = this.targetTransform.GetComponent<LightStoneController>();

                if (lightStoneController.IsFullyHealed)
                {
                    CollectLightStoneTransforms();
                    if (lightStoneTransformList.Count > 1)
                    {
                        this.targetTransform = this.lightStoneTransformList[UnityEngine.Random.Range(0, lightStoneTransformList.Count)];
                    }
                    else if (lightStoneTransformList.Count > 0)
                    {
                        this.targetTransform = this.lightStoneTransformList[0];
                    }

                    this.state = FlyingState.MoveTarget;
                }
            }
        }
    }

    void CollectLightStoneTransforms()
    {
        // The container is found by tag once and cached; its controller component is fetched again
        // on every call.
        if (this.lightStoneContainerObject == null)
        {
            this.lightStoneContainerObject = GameObject.FindGameObjectWithTag("LightStoneContainer");
        }


        // Cleared first so stones that became fully healed since the last call drop out.
        this.lightStoneTransformList.Clear();

        this.lightStoneContainer = this.lightStoneContainerObject.GetComponent<LightStoneContainerController>();

        for (int i = 0; i <= this.lightStoneContainer.lightStoneControllerList.Count - 1; i++)
        {
            LightStoneController controller = this.lightStoneContainer.lightStoneControllerList[i].transform.GetComponent<LightStoneController>();
            if (!controller.IsFullyHealed)
            {
                this.lightStoneTransformList.Add(this.lightStoneContainer.lightStoneControllerList[i].transform);
            }
        }
    }

    void CheckPlatforms()
    {
        Vector3 position = this.transform.position;

        // Each probe is a 1 by 1 box on obstacleMask, and any overlap counts as true. The ground
        // box is centered on the enemy itself, and the side boxes sit one unit to the right or
        // left and one unit up. Their 270, 0 and 180 degree rotations leave a square unchanged.
        this.isGrounded = Physics2D.OverlapBox(new Vector2(position.x, position.y), new Vector2(1, 1), 270f, obstacleMask);
        this.isRightHit = Physics2D.OverlapBox(new Vector2(position.x + 1, position.y + 1), new Vector2(1, 1), 0f, obstacleMask);
        this.isLeftHit = Physics2D.OverlapBox(new Vector2(position.x - 1, position.y + 1), new Vector2(1, 1), 180f, obstacleMask);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        this.HandleLightStone(other);
    }


    //override methods

    protected override void SetMoveSpeed(float speed)
    {
        // Only the animator speed is set here; flySpeed comes from SetWalkSpeed alone.
        this.enemyAnimator.MoveSpeed = speed;
    }


    protected override void SetWalkSpeed(float speed)
    {
        this.flySpeed = speed;

        if (this.flySpeed == 0)
        {
            this.enemyAnimator.IsWalking = false;
            this.flySpeed = 0;
        }
        else
        {
            this.enemyAnimator.IsWalking = true;
            this.flySpeed = speed;
        }
    }



    private void MakeDecision()
    {
        // Stopping the previous coroutine first keeps two movement loops from driving the body at
        // once.
        if (this.lastCoroutine != null)
        {
            StopCoroutine(this.lastCoroutine);
        }

        switch (this.state)
        {
            case FlyingState.MoveVertical:
                this.lastCoroutine = StartCoroutine(MoveVertical());
                break;
            case FlyingState.MoveHorizontal:
                this.lastCoroutine = StartCoroutine(MoveHorizontal());
                break;
            case FlyingState.MoveTarget:
                this.lastCoroutine = StartCoroutine(MoveTarget());
                break;
            // Any other state, such as NoAction, leaves no movement running but is still recorded
            // as lastState.
            default:break;
        }

        this.lastState = this.state;
    }


    private IEnumerator MoveHorizontal()
    {
        // rastgele dir 
        if (isLeftHit)
        {
            // A left hit picks -1 and a right hit picks +1, so the start direction points at the
            // blocked side; Random.Range(0, 2) yields 0 or 1 for the open case.
            this.movingDirection = -1;
        }
        else if (isRightHit)
        {
            this.movingDirection = 1;
        }
        else
        {
            this.movingDirection = UnityEngine.Random.Range(0, 2) == 0 ? -1 : 1; //sol ve sağ
        }

        //sprite dir düzelt
        this.transform.localScale = new Vector3(this.movingDirection, 1, 1);

        // The patrol aims 15 units ahead. A hit on the side it moves to pulls the goal back by 16
        // units, 16 more when grounded, and turns it. For example, x=0 moving +1 gives a goal of
        // 15, which becomes -17 after one hit on the ground.
        Vector3 movePosition = new Vector3(this.transform.position.x + 15 * movingDirection, this.transform.position.y, this.transform.position.z);

        // Because the start direction points at the blocked side, the first step already sees a
        // front hit: at x=0 with a left hit on the ground, the goal moves from -15 to 1, then to
        // 17, and the direction becomes +1.
        while (this.state == FlyingState.MoveHorizontal)
        {
            // Each fixed step moves at most flySpeed × fixedDeltaTime toward the goal; at 1.5 and
            // 0.02 s that is 0.03 units.
            body.MovePosition(Vector2.MoveTowards(this.transform.position, movePosition, flySpeed * Time.fixedDeltaTime));

            // The hit flags are updated only every fifth frame, so only a hit on the side it moves
            // to turns it, once.
            bool isFrontHit = movingDirection == 1 ? isRightHit : isLeftHit;

            // kenara gelince yön değiştir
            if (isFrontHit)
            {
                movePosition = new Vector3(movePosition.x - 16 * movingDirection, movePosition.y, movePosition.z);

                this.transform.localScale = new Vector3(-1 * movingDirection, 1, 1);


            }

            //yere iniş
            if (isFrontHit)
            {
                if (isGrounded)
                {
                    movePosition = new Vector3(movePosition.x - 16 * movingDirection, movePosition.y, movePosition.z);

                    this.transform.localScale = new Vector3(-1 * movingDirection, 1, 1);
                }

                this.movingDirection = -movingDirection;

            }


            yield return new WaitForFixedUpdate();
        }
    }

    private IEnumerator MoveTarget()
    {
        while (this.state == FlyingState.MoveTarget && this.targetTransform != null)
        {
            // Follows the target's current position, so a moving player is tracked on every step;
            // the loop ends when the state changes or the target becomes null.
            body.MovePosition(Vector2.MoveTowards(this.transform.position, this.targetTransform.position, flySpeed * Time.fixedDeltaTime));

            yield return new WaitForFixedUpdate();
        }
    }


    private IEnumerator MoveVertical()
    {
        // The drop aims 3 units straight down from where it begins, keeping x.
        Vector3 movePosition = new Vector3(this.transform.position.x, this.transform.position.y - 3, this.transform.position.z);

        while (this.state == FlyingState.MoveVertical)
        {
            body.MovePosition(Vector2.MoveTowards(this.transform.position, movePosition, flySpeed * Time.fixedDeltaTime));


            // Within 0.2 units of that height the coroutine switches to MoveTarget itself and its
            // loop ends. Update starts MoveTarget on its next check unless the platform rules
            // change the state first.
            if (Mathf.Abs(this.transform.position.y - movePosition.y) < .2)
            {
                this.state = FlyingState.MoveTarget;
            }

            yield return new WaitForFixedUpdate();
        }
    }
}
