/*
 * Stages a scripted capture. StartToFollow freezes play and the UI, resets the demon's head and
 * hands and picks the hand nearer the player. It then starts coroutines that wait out any
 * level-up, fade the background and fade in the head, then the hand. The hand chases the player,
 * closes, hides the player and runs game over. StartToFollow sets handToUse, its renderer and
 * followedPlayerController, which all later steps read, so it must run first.
 * StopFollowingCoroutine fades hand and head out and restores the menu, the scene effect and a
 * dead light stone.
 */
using System;
using System.Collections;
using UnityEngine;

public class GiantDemonController : CustomMonoBehaviour
{
    /// <summary>
    /// Resting hands use the default layer and order; a closed hand moves to the caught layer and
    /// order.
    /// </summary>
    private const string DEFAULT_SORTING_LAYER_NAME = "Enemy";
    private const string COUGHT_SORTING_LAYER_NAME = "PlayableCharacters";
    private const int DEFAULT_SORTING_ORDER = 15;
    private const int COUGHT_SORTING_ORDER = 100;

    private static GiantDemonController instance;

    [Space]
    public GameObject head;
    public GameObject leftHand;
    public GameObject rightHand;

    [Space]
    public Sprite handOpenedSprite;
    public Sprite handClosedSprite;

    [Space]
    public ParticleSystem soulEffect;

    [Space]
    public GameObject demonPrefab;

    private PlayerController followedPlayerController;

    private GameObject handToUse;

    private SpriteRenderer spriteRendererHead;
    private SpriteRenderer spriteRendererLefHand;
    private SpriteRenderer spriteRendererRightHand;
    private SpriteRenderer spriteRendererHandToUse;

    /// <summary>
    /// Point 1.1 units above the player's pivot; the hand chases it, and hand distances are
    /// measured from it.
    /// </summary>
    private Vector3 offset = Vector3.up * 1.1f;

    /// <summary>
    /// World positions captured in Awake and restored by Reset.
    /// </summary>
    private Vector3 headDefaultPosition;
    private Vector3 leftHandDefaultPosition;
    private Vector3 rightHandDefaultPosition;

    private bool isFollowing;


    /// <summary>
    /// White with alpha 0 or 1, so color lerps change only transparency.
    /// </summary>
    private Color transparentColor = new Color(1f, 1f, 1f, 0f);
    private Color opaqueColor = new Color(1f, 1f, 1f, 1f);



    public static GiantDemonController Instance
    {
        get
        {
            return instance;
        }
    }

    public bool IsFollowing
    {
        get
        {
            return this.isFollowing;
        }
    }

    /// <summary>
    /// Invoked by StartToFollow after the pause button is hidden and before the rest of the game is
    /// frozen.
    /// </summary>
    public Action BeforeStartToFollowAction { get; set; }



    void Awake()
    {
        // Only the first instance caches its renderers and default positions; a later instance
        // skips all of it.
        if (!instance)
        {
            instance = this;

            this.spriteRendererHead = this.head.GetComponent<SpriteRenderer>();
            this.spriteRendererLefHand = this.leftHand.GetComponent<SpriteRenderer>();
            this.spriteRendererRightHand = this.rightHand.GetComponent<SpriteRenderer>();

            this.StoreDefaultValues();
        }
    }

    private void StoreDefaultValues()
    {
        this.headDefaultPosition = this.head.transform.position;
        this.leftHandDefaultPosition = this.leftHand.transform.position;
        this.rightHandDefaultPosition = this.rightHand.transform.position;
    }

    public void StartToFollow()
    {
        this.isFollowing = true;

        ScreenGaugesController.Instance.pauseButton.SetActive(false);

        if (this.BeforeStartToFollowAction != null)
        {
            this.BeforeStartToFollowAction();
        }

        // Hide gauge
        GameManager.Instance.PlayerInfo.PlayerController.GaugeController.statsPanelController.gauge.SetActive(false);

        // Lock In Game Menu
        ScreenGaugesController.Instance.InGameMenuLocked = true;

        SceneEffectManager.Instance.Stop(startTheRainInstantlyOnNextPlay: true);
        TouchItemStateController.Instance.ResetToDefaults();
        TouchItemStateController.Instance.gameObject.SetActive(false);

        // Disable damage for LightStones
        LightStoneContainerController.Instance.lightStoneControllerList.ForEach(x => x.IsDamageEnabled = false);

        // Stop character
        GameManager.Instance.PlayerInfo.PlayerController.IsInputEnabled.SetState(false, CallReason.GiantDemon);
        GameManager.Instance.PlayerInfo.PlayerController.invulnerabilityController.Stop();

        // Reset runs before FindClosestHand, so distances are measured from the hands' default
        // positions rather than from where an earlier chase left them.
        this.Reset();

        // Stop the spawnings
        GameManager.Instance.StopAllSpawnings();

        this.handToUse = this.FindClosestHand();

        this.followedPlayerController = GameManager.Instance.PlayerInfo.PlayerController;

        // Disable damage for the player
        this.followedPlayerController.IsDamageEnabled = false;

        // Reset has already prepared both hands; the chosen one is set again here and its renderer
        // is kept for the coroutines.
        this.spriteRendererHandToUse = this.handToUse.GetComponent<SpriteRenderer>();
        this.spriteRendererHandToUse.sprite = this.handOpenedSprite;
        this.spriteRendererHandToUse.sortingLayerName = DEFAULT_SORTING_LAYER_NAME;
        this.spriteRendererHandToUse.sortingOrder = DEFAULT_SORTING_ORDER;


        // Head and hand start invisible but enabled, so the fade-ins can reveal them.
        this.spriteRendererHead.color = this.transparentColor;
        this.spriteRendererHead.enabled = true;

        this.spriteRendererHandToUse.color = this.transparentColor;
        this.spriteRendererHandToUse.enabled = true;

        this.StartCoroutine(this.StartToFollowCoroutine());
    }

    private GameObject FindClosestHand()
    {
        PlayerController playerController = GameManager.Instance.PlayerInfo.PlayerController;
        float distanceToLeftHand = Vector2.Distance(playerController.transform.position + this.offset, this.leftHand.transform.position);
        float distanceToRightHand = Vector2.Distance(playerController.transform.position + this.offset, this.rightHand.transform.position);

        // A tie goes to the right hand: right 2 and left 2 pick the right, and right 2 and left
        // 1.9 pick the left.
        return distanceToRightHand <= distanceToLeftHand ? this.rightHand : this.leftHand;
    }

    /// <summary>
    /// Returns head and both hands to transparent, enabled, open-handed and default-sorted at their
    /// stored positions, ready for a fade-in.
    /// </summary>
    public void Reset()
    {
        this.spriteRendererHead.color = this.transparentColor;
        this.spriteRendererHead.enabled = true;

        this.spriteRendererLefHand.color = this.transparentColor;
        this.spriteRendererLefHand.sprite = this.handOpenedSprite;
        this.spriteRendererLefHand.sortingLayerName = DEFAULT_SORTING_LAYER_NAME;
        this.spriteRendererLefHand.sortingOrder = DEFAULT_SORTING_ORDER;
        this.spriteRendererLefHand.enabled = true;

        this.spriteRendererRightHand.color = this.transparentColor;
        this.spriteRendererRightHand.sprite = this.handOpenedSprite;
        this.spriteRendererRightHand.sortingLayerName = DEFAULT_SORTING_LAYER_NAME;
        this.spriteRendererRightHand.sortingOrder = DEFAULT_SORTING_ORDER;
        this.spriteRendererRightHand.enabled = true;

        this.head.transform.position = this.headDefaultPosition;
        this.leftHand.transform.position = this.leftHandDefaultPosition;
        this.rightHand.transform.position = this.rightHandDefaultPosition;
    }

    private IEnumerator StartToFollowCoroutine()
    {
        // The whole sequence waits while the followed player is leveling up.
        yield return new WaitUntil(() => !this.followedPlayerController.IsLevelingUp);

        FadeBackgroundEffectController.Instance.SetColor(Color.white);
        // Each step starts from the delegate handed to the step before: background fade, head
        // fade-in, hand fade-in, then the chase.
        FadeBackgroundEffectController.Instance.FadeOut(() =>
        {
            this.StartCoroutine(this.LerpCoroutine(
                value => this.spriteRendererHead.color = Color.Lerp(this.transparentColor, this.opaqueColor, value),
                () => this.StartCoroutine(this.LerpCoroutine(
                    value => this.spriteRendererHandToUse.color = Color.Lerp(this.transparentColor, this.opaqueColor, value),
                    () => this.StartCoroutine(this.FollowUntilCatchCoroutine()))
                ))
            );
        });
    }

    private void SetHandSpriteAsCought()
    {
        this.spriteRendererHandToUse.sprite = this.handClosedSprite;
        this.spriteRendererHandToUse.sortingLayerName = COUGHT_SORTING_LAYER_NAME;
        this.spriteRendererHandToUse.sortingOrder = COUGHT_SORTING_ORDER;

        // Deactivating the player's object after closing the hand leaves only the closed hand
        // where the player was.
        this.followedPlayerController.gameObject.SetActive(false);
    }

    private IEnumerator FollowUntilCatchCoroutine()
    {
        Vector2 handVelocity = Vector3.zero;
        float distance = 0f;

        // The WaitWhile predicate also moves the hand. Each evaluation applies one SmoothDamp step
        // with a 0.25 smooth time and a top speed of 10, and handVelocity carries over between
        // frames. The wait ends once the hand is within 0.01 of the point above the player.
        yield return new WaitWhile(() =>
        {
            // Vector2.SmoothDamp returns a Vector2, so this assignment sets the hand's z to 0.
            this.handToUse.transform.position = Vector2.SmoothDamp(this.handToUse.transform.position, this.followedPlayerController.transform.position + this.offset,
            ref handVelocity, .25f, 10f, Time.deltaTime);

            distance = Vector2.Distance(this.handToUse.transform.position, this.followedPlayerController.transform.position + this.offset);

            return distance > .01f;
        });

        // Snaps the hand exactly onto the target point, closing the last gap under 0.01.
        this.handToUse.transform.position = this.followedPlayerController.transform.position + this.offset;

        this.SetHandSpriteAsCought();

        yield return this.StartCoroutine(this.HandleGameOverCoroutine());
    }

    private IEnumerator HandleGameOverCoroutine()
    {
        // The game-over coroutine is awaited; the delegate passed to it hides head and hand and
        // clears isFollowing.
        yield return this.StartCoroutine(GameManager.Instance.HandleGameOverCoroutine(() =>
        {
            this.spriteRendererHead.enabled = false;
            this.spriteRendererHandToUse.enabled = false;

            this.isFollowing = false;
        }, delay: 2f));
    }

    private IEnumerator StopFollowingCoroutine()
    {
        // Hide message
        OnScreenMessageController.Instance.Hide();

        // Reverses the entrance: the hand fades out, then the head, then the background fades back
        // in. Only after that is the dead light stone healed, the menu unlocked, the scene effect
        // restarted and isFollowing cleared.
        yield return this.StartCoroutine(this.LerpCoroutine(
            value => this.spriteRendererHandToUse.color = Color.Lerp(this.opaqueColor, this.transparentColor, value),
            () => this.StartCoroutine(this.LerpCoroutine(
                value => this.spriteRendererHead.color = Color.Lerp(this.opaqueColor, this.transparentColor, value),
                () => FadeBackgroundEffectController.Instance.FadeIn(() =>
                {
                    LightStoneContainerController.Instance.HealDeadLightStone();

                    // Unlock In Game Menu
                    ScreenGaugesController.Instance.InGameMenuLocked = false;

                    SceneEffectManager.Instance.Play();

                    this.isFollowing = false;
                }, 1f))
            ))
        );
    }
}
