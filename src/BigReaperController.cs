/*
 * Runs a large reaper enemy that stays hidden and harmless until its shadow particle effect has
 * played through. It then shows its first sprite, arms its damage and scythe colliders and starts
 * one fixed-step chase coroutine toward a point offset from the player. Update keeps the sprite
 * facing the player, and that facing sign mirrors the x part of followUpOffset during the chase.
 * Unless muted, Die shrinks the first child and then grants experience, a possible health pot and
 * coins.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BigReaperController : EnemyControllerBase
{

    [Space]
    public ParticleSystem shadowEffect;
    public GameObject scytheCollider;

    protected FlyingState state;
    protected Rigidbody2D body;

    private Coroutine lastCoroutine;

    /// <summary>
    /// Cleared by BigReaperDamageCollider when it starts an attack animation and set again by
    /// SchythAttackFinished, so no second attack starts in between.
    /// </summary>
    public bool canSchythAttack = true;

    /// <summary>
    /// Gap kept from the player while chasing; its x is mirrored by the facing sign, its y is not.
    /// </summary>
    public Vector2 followUpOffset= Vector2.zero;

    private void Awake()
    {

        this.enemyAnimator = new EnemyAnimator(this.GetComponent<Animator>());
        this.enemyProperties = new EnemyProperties();
        this.body = this.GetComponent<Rigidbody2D>();
    }


    // Start is called before the first frame update
    void Start()
    {

        this.enemyAnimator.WalkSpeed = 1.5f;
        SetWalkSpeed(currentWalkSpeed);
        this.spriteRenderers = this.transform.GetAllComponents<SpriteRenderer>().ToArray();

        // SetMoveSpeed also writes flySpeed, so flySpeed is 1.5 here until the first MoveTarget
        // step raises it to 2.5.
        SetMoveSpeed(1.5f);
        this.wallEnemy = true;
        this.shadowEffect.Play();
        SoundFxManager.Instance.PlayBigReaperAppear();

        // SetWalkSpeed enables damageCollider, so this disable has to come after that call to keep
        // the reaper harmless while hidden.
        this.damageCollider.enabled = false;
        this.spriteRenderers[0].enabled = false;
        this.scytheCollider.SetActive(false);


    }


    private void Update()
    {
        if (this.targetTransform == null && GameManager.Instance.PlayerInfo.PlayerController)
        {
            this.targetPlayerController = GameManager.Instance.PlayerInfo.PlayerController;
            this.targetTransform = this.targetPlayerController.transform;
        }

        if (this.targetTransform != null)
        {
            // A 0.1 dead zone keeps the current facing when the player is almost straight above or
            // below; a difference of -0.05 changes nothing.
            if (targetTransform.position.x - this.transform.position.x <= -0.1f)
            {
                this.transform.localScale = new Vector3(-1, 1, 1);
            }
            else if (targetTransform.position.x - this.transform.position.x >= 0.1f)
            {
                this.transform.localScale = new Vector3(1, 1, 1);
            }
        }

        if (this.lastCoroutine == null && this.targetTransform != null && !this.enemyAnimator.IsDead)
        {

            // The reaper appears and starts chasing only once the shadow effect has played for its
            // full main duration, and never once dead. lastCoroutine makes sure this happens only
            // once.
            if (this.shadowEffect.time >= this.shadowEffect.main.duration)
            {
                this.spriteRenderers[0].enabled = true;
                this.damageCollider.enabled = true;
                this.scytheCollider.SetActive(true);
                this.lastCoroutine = StartCoroutine(MoveTarget());
            }

        }
    }

    public override void Die(bool isMuted = false)
    {


        if (!this.enemyAnimator.IsDead)
        {

            // A muted death skips the sound and the observer flag, and the reward delegate below
            // skips all rewards.
            if (!isMuted)
            {
                SoundFxManager.Instance.PlayBigReaperDeath();
                GamePlayObserver.Instance.ReaperGotReaped = true;
            }

            this.scytheCollider.SetActive(false);

            // Turning off the root collider and making the body kinematic keeps physics from
            // moving or colliding with the dying reaper.
            this.transform.GetComponent<Collider2D>().enabled = false;
            this.transform.GetComponent<Rigidbody2D>().isKinematic = true;

            this.enemySoul = this.enemyProperties.Soul;
            this.enemyAnimator.IsDead = true;

            this.damageCollider.enabled = false;

            this.enemyAnimator.IsWalking = false;
            this.shadowEffect.Play();

            // Child 0 is scaled from its current size toward (0.01, 0.1, 1) as the lerp value runs
            // from 0 to 1.
            Transform damageObjectTransform = this.transform.GetChild(0).transform;
            Vector3 vectorStart = damageObjectTransform.localScale;
            Vector3 vectorEnd = new Vector3(1 * 0.01f, 1 * 0.1f, 1 * 1);

            StartCoroutine(this.LerpCoroutine(
           value =>
           {
               damageObjectTransform.localScale = Vector3.Lerp(vectorStart, vectorEnd, value);
           },
           () =>
           {

               if (GameManager.Instance.PlayerInfo.PlayerController && !isMuted)
               {
                   GameManager.Instance.PlayerInfo.PlayerController.PlayerExpInfo.AddExp(this.enemyProperties.Soul);

                   //do not change order 
                   SetIfHealthPotCanBeSpawned();
                   //do not change order 

                   if (spawnHealthPot)
                   {
                       GameObject.Instantiate(GameManager.Instance.healthPotPrefab, this.transform.position, Quaternion.identity);
                   }

                   SpawnCoins();
               }
           }, null, .3f));
        }
    }



    protected override void SetMoveSpeed(float speed)
    {
        this.flySpeed = speed;
        this.enemyAnimator.MoveSpeed = speed;
    }


    protected override void SetWalkSpeed(float speed)
    {
        this.flySpeed = speed;

        this.damageCollider.enabled = true;

        // Speed 0 clears IsWalking, which also stops MoveTarget from taking steps; any other speed
        // sets it.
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

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;

        Gizmos.DrawLine(this.transform.position,this.transform.position+(Vector3)this.followUpOffset);
    }

    void SchythAttackFinished()
    {
        this.canSchythAttack = true;
    }

    IEnumerator MoveTarget()
    {
        while (this.state == FlyingState.MoveTarget && this.targetTransform != null)
        {
            if(this.enemyAnimator.IsWalking && this.spriteRenderers[0].enabled)
            {
                // Each step moves at most 2.5 × fixedDeltaTime toward the player minus the
                // mirrored offset: facing right with offset (1, -0.5) and the player at (10, 0),
                // the goal is (9, 0.5), approached 0.05 units per 0.02 s step.
                this.flySpeed = 2.5f;
              body.MovePosition(Vector2.MoveTowards(this.transform.position, this.targetTransform.position-new Vector3(Mathf.Sign(this.transform.localScale.x)*followUpOffset.x,followUpOffset.y), this.flySpeed * Time.fixedDeltaTime));
            }

            yield return new WaitForFixedUpdate();
        }
    }


}
