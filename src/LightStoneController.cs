/*
 * Models one crystal whose health drifts down on its own and is raised by healing. Health maps to
 * a tint between the corrupted and pure colors, with smoke below a fifth of the maximum. A
 * coroutine deals small random damage after a quiet period, and every heal restarts that period.
 * Reaching full health or zero stops the coroutine and notifies the parent
 * LightStoneContainerController, if Awake found one.
 */
using System.Collections;
using UnityEngine;

public class LightStoneController : CustomMonoBehaviour
{
    #region Private Variables

    public const float HEAL_PER_SECOND = 100.0f;

    LightStoneContainerController lightStoneContainerController;
    BoxCollider2D feedCollider;
    BoxCollider2D damageCollider;
    Animator animator;

    bool isFullyHealed;
    bool isFullyCorrupted;

    /// <summary>
    /// The original alpha of each sprite, kept so that tinting by health changes only the RGB
    /// channels.
    /// </summary>
    float alphaShard;
    float alphaLight;
    float alphaAura;

    [Space]
    public float healthMax;
    public float health;

    [Space]
    public float selfCorruptDelay = 20;
    public float selfCorruptDamageInterval = 0.5f;
    public float selfCorruptBaseDamage = 1;
    /// <summary>
    /// Seconds left before self corruption resumes; Heal and StartSelfCorruptionCoroutine reset it
    /// to selfCorruptDelay.
    /// </summary>
    float selfCorruptionDelayCountDown;

    [Space]
    public SpriteRenderer crystalShard;
    public SpriteRenderer crystalLight;
    public SpriteRenderer crystalAura;

    [Space]
    public Color purestColor = Color.white;
    public Color corruptedColor = new Color(0.1f, 0, 0, 1);

    [Space]
    public ParticleSystem smokeEffect;
    public ParticleSystem lightEffect;
    #endregion

    #region Public Properties

    public bool IsDamageEnabled
    {
        get;
        set;
    }

    public float Health
    {
        get
        {
            return health;
        }

        set
        {
            // Writing through this property refreshes the visuals; writing the health field
            // directly does not.
            health = value;
            UpdateHealth();
        }
    }

    public bool IsFullyHealed
    {
        get
        {
            return isFullyHealed;
        }

        set
        {
            isFullyHealed = value;
        }
    }

    public bool IsFullyCorrupted
    {
        get
        {
            return isFullyCorrupted;
        }

        set
        {
            isFullyCorrupted = value;
        }
    }

    public BoxCollider2D Collider
    {
        get
        {
            return feedCollider;
        }
    }

    #endregion

    #region Private Methods

    void Awake()
    {
        if(transform.parent)
        {
            lightStoneContainerController = transform.parent.GetComponent<LightStoneContainerController>();
        }

        feedCollider = GetComponent<BoxCollider2D>();
        // Expects the first child to carry the damage collider.
        damageCollider = transform.GetChild(0).GetComponent<BoxCollider2D>();
        animator = GetComponent<Animator>();

        alphaShard = crystalShard.color.a;
        alphaLight = crystalLight.color.a;
        alphaAura = crystalAura.color.a;

        UpdateHealth();

        feedCollider.enabled = true;
        damageCollider.enabled = true;
        IsDamageEnabled = true;
        StartSelfCorruptionCoroutine();
    }

    void UpdateHealth()
    {
        // InverseLerp clamps to 0..1, so health 50 of 100 gives 0.5 and a tint halfway between the
        // two colors; a healthMax of 0 gives 0 and shows smoke.
        float percentage = Mathf.InverseLerp(0, healthMax, health);

        if(percentage < 0.2f)
        {
            if(!smokeEffect.isPlaying)
            {
                smokeEffect.Play();
            }
        }
        else
        {
            if(smokeEffect.isPlaying)
            {
                smokeEffect.Stop();
            }
        }

        Color color = Color.Lerp(corruptedColor, purestColor, percentage);

        crystalShard.color = GetMergedColor(color, alphaShard);
        crystalLight.color = GetMergedColor(color, alphaLight);
        crystalAura.color = GetMergedColor(color, alphaAura);
    }

    Color GetMergedColor(Color color, float alpha)
    {
        return new Color(color.r, color.g, color.b, alpha);
    }

    void OnShineAnimationFinished()
    {
        lightEffect.Play();
    }

    IEnumerator SelfCorruptCoroutine()
    {
        while(true)
        {
            // Checked on every loop, so a heal that restarts the countdown pauses the damage again
            // until the quiet period runs out.
            if(selfCorruptionDelayCountDown > 0)
            {
                yield return new WaitWhile(() =>
                {
                    selfCorruptionDelayCountDown -= Time.deltaTime;
                    return selfCorruptionDelayCountDown > 0;
                });
            }

            // With the default base of 1, each tick deals between 1 and 4 damage every
            // selfCorruptDamageInterval seconds, until StopAllCoroutines ends the loop.
            float finalDamage = selfCorruptBaseDamage + Random.Range(0f, 3f);
            Corrupt(finalDamage);

            float time = 0;
            do
            {
                time += Time.deltaTime;
                yield return null;
            }
            while(time < selfCorruptDamageInterval);
        }
    }

    #endregion

    #region Public Methods
    public void StartSelfCorruptionCoroutine()
    {
        selfCorruptionDelayCountDown = selfCorruptDelay;
        StartCoroutine(SelfCorruptCoroutine());
    }

	/// <summary>
	/// Ignores zero and negative amounts. Any positive heal restarts the quiet period, even on a
	/// fully healed stone.
	/// </summary>
	public void Heal(float amount)
    {
        if(amount > 0)
        {
            // Resetting the self decay delay:
            selfCorruptionDelayCountDown = selfCorruptDelay;

            if(!isFullyHealed)
            {
                isFullyCorrupted = false;

                health += amount;
                if(health >= healthMax)
                {
                    health = healthMax;
                    isFullyHealed = true;
                    animator.SetTrigger("Shine");

                    // Stopping all self decay coroutines:
                    StopAllCoroutines();

                    // Notified after health is clamped and flagged, so the container's all-healed
                    // check sees this stone as full.
                    if(lightStoneContainerController)
                    {
                        lightStoneContainerController.OnAnyLightStoneHealed();
                    }
                }
                UpdateHealth();
            }
        }
    }

    public void Corrupt(float amount)
    {
        if(IsDamageEnabled && !isFullyHealed && !isFullyCorrupted && health > 0)
        {
            health -= amount;
            // Shows the amount as a negative whole number above the stone; for example, 2.6
            // appears as -3.
            TextThrower.Instance.Throw(transform.position + (Vector3.up * 1.5f), ((-1) * Mathf.RoundToInt(amount)).ToString(), Color.red, 1.0f, 0.5f);

            SoundFxManager.Instance.PlayLightStoneGetDamage();

            if(health <= 0)
            {
                health = 0;

                // With cheats on, health stays at 0 but the collider and the coroutine remain, and
                // the health > 0 guard then blocks further damage until a heal.
                if(!GameManager.Instance.IsCheatEnabled)
                {
                    feedCollider.enabled = false;

                    // Stopping all self decay coroutines:
                    StopAllCoroutines();

                    if(lightStoneContainerController)
                    {
                        lightStoneContainerController.OnAnyLightStoneCorrupted();
                    }
                }
            }

            UpdateHealth();
        }
    }

    #endregion
}
