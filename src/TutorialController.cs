/*
 * Runs a scripted first-level tutorial as a state machine. A scene-load hook starts it only in the
 * level template scene, at level index 0, while the tutorial is unplayed. Update watches Rewired
 * input for the action the current state expects, and switches to Delay before handing off to
 * chained coroutines. Each step shows text through ShowMessage, which pauses time and raises touch
 * blockers, and WaitForClick polls the shared okButtonClicked flag until something sets it, then
 * hides the text and resumes time. A skip press, game over or the last message ends the run
 * through Clear, which unsubscribes handlers, stops every coroutine and records whether the
 * tutorial counts as played.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Rewired.ComponentControls;
using TMPro;

/// <summary>
/// A single controller is kept in the static instance field. Only the first Awake claims it, and
/// only that object subscribes to scene loads.
/// </summary>
public class TutorialController : CustomMonoBehaviour {
    public TextMeshProUGUI tutorialText;

    [Space]
    public GameObject arrow;
    /// <summary>
    /// The pointer shown over the control the player should tap next. The clone marks the second
    /// weapon slot during the weapon-slot step.
    /// </summary>
    public GameObject clickHand;
    public GameObject clickHandClone;
    public GameObject panelFrame;
    public GameObject reaperCounter;

    /// <summary>
    /// Blocker objects. Activating one covers its control's touch region; the step callbacks and
    /// ButtonDisabler switch them on and off.
    /// </summary>
    public GameObject moveButtonsDisablerPanel;
    public GameObject jumpTouchRegionDisabler;
    public GameObject attackTouchRegionDisabler;
    public GameObject throwTouchRegionDisabler;
    public GameObject healLightStoneTouchRegionDisabler;
    public GameObject specialPowerTouchRegionDisabler;
    public GameObject weaponSlotTouchRegionDisabler;
    public GameObject genericSlotTouchRegionDisabler;
    public GameObject pauseTouchRegionDisabler;

    [Space]
    public TouchButton jumpButton;
    public TouchButton attackButton;
    public TouchButton throwButton;
    public TouchButton specialPowerButton;
    public TouchButton healLightStoneButton;
    public TouchButton skipButton;
    public TouchButton okButton;
    public TouchButton continueButton;

    [Space]
    public float soulArrowHeight = 3;

    /// <summary>
    /// Collects every arrow made by CreateArrow or OnSoulSpawned. DestroyArrows destroys the
    /// entries but keeps the list, and its null check skips arrows destroyed on an earlier call.
    /// </summary>
    private List<GameObject> arrowList = new List<GameObject>();
    private GameObject lightStone;
    /// <summary>
    /// Grows with each ButtonDisabler call and is not deduplicated, so one blocker can appear
    /// several times. Only Clear and OnGameOver empty it.
    /// </summary>
    private List<GameObject> disablerButtons = new List<GameObject>();
    private List<GaugeInventorySlotItemController> slotItemControllers;
    /// <summary>
    /// The children that were visible when a level-up began, filled by OnLevelUpStart and read by
    /// OnLevelUpEnd.
    /// </summary>
    private List<GameObject> tutorialActiveObjects = new List<GameObject>();
    /// <summary>
    /// The current step. Delay means a step's coroutines are running, and Update reacts to no input
    /// in that state.
    /// </summary>
    [HideInInspector]
    public TutorialState tutorialState;
    private static TutorialController instance;
    public static TutorialController Instance { get { return instance; } }
    private EnemyControllerBase enemyControl;
    /// <summary>
    /// One flag shared by every wait. The OK button, a slot selection or a polled input sets it,
    /// and the first WaitForClick loop to see it resets it, so one set releases only one waiting
    /// coroutine.
    /// </summary>
    private bool okButtonClicked = false;

    /// <summary>
    /// Declared in the order the steps run. Delay is a busy marker, not a step.
    /// </summary>
    public enum TutorialState {
        Delay,
        Jump,
        Attack,
        WeaponSlotSelect,
        Throw,
        GenericSlotSelect,
        KillEnemyCollectSoul,
        SpecialPower,
        SpecialAttack,
        SpecialThrow,
        KillEnemyCollectSoulSecond,
        FeedLightStone,
        Finished
    }

    /// <summary>
    /// The add accessor assigns instead of combining, so only the last handler added is kept. The
    /// remove accessor clears the stored handler whatever delegate is passed.
    /// </summary>
    public event Action TutorialStatusEvent {
        add {
            TutorialStatus = value;
        }
        remove {
            TutorialStatus = null;
        }
    }

    public event Action TutorialStatus;

    /// <summary>
    /// A later copy does not replace the kept instance. Because Start checks for the instance, that
    /// copy never subscribes to scene loads.
    /// </summary>
    void Awake() {
        if(!instance)
            instance = this;
    }

    void Start() {
        if(instance == this)
            AssignEvents();
    }

    private void AssignEvents() {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    /// <summary>
    /// Starts the tutorial only when all three conditions hold. The gameplay buttons are hidden at
    /// once, and the rest of the setup runs after a 1.5-second delay.
    /// </summary>
    private void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode) {
        if(scene.name == Level.LevelTemplate.ToString() && GamePlayObserver.Instance.IsTutorialPlayed == false && LevelManager.Instance.LevelIndex == 0) {
            SetAllButtonsActive(false);
            StartCoroutine(RunDelayedCoroutine(1.5f, () => {
                lightStone = GameObject.FindWithTag("LightStone");
                GameManager.Instance.GameOverAction += OnGameOver;
                // Puts the inventory slots into tutorial mode, which Clear undoes.
                GameManager.Instance.PlayerInfo.PlayerController.GaugeController.SetTutorialStatesForInventorySlots(true);
                slotItemControllers = GameManager.Instance.PlayerInfo.PlayerController.GaugeController.gaugeSlotItemControllers;
                // The selection callbacks are assigned rather than added, so each slot reports its
                // selections to this controller alone.
                foreach(var slot in slotItemControllers) {
                    slot.WeaponItemSelected = OnWeaponItemSelected;
                    slot.GenericItemSelected = OnGenericItemSelected;
                }
                // The generic-item slot stays locked until OnThrowFinishedAction unlocks it for
                // the item-slot step.
                GaugeInventorySlotItemController genericItemSlotController = slotItemControllers.Find(x => x.InventorySlot.InventoryItem != null && x.InventorySlot.InventoryItem.mainItemType == InventoryItemType.Generic);
                genericItemSlotController.GetComponent<TouchButton>().interactable = false;
                tutorialState = TutorialState.Jump;
                pauseTouchRegionDisabler.SetActive(true);
                tutorialText.transform.parent.gameObject.SetActive(true);
                skipButton.gameObject.SetActive(true);
                OnJumpBefore();
                clickHand.gameObject.SetActive(true);
                clickHand.transform.position = jumpButton.targetGraphic.transform.position;

                // These hooks are assigned, replacing any earlier handler. Reaching the demon's
                // follow start ends the tutorial the same way a game over does.
                GameManager.Instance.PlayerInfo.PlayerController.LevelUpStartAction = OnLevelUpStart;
                GameManager.Instance.PlayerInfo.PlayerController.LevelUpEndAction = OnLevelUpEnd;
                GiantDemonController.Instance.BeforeStartToFollowAction = OnGameOver;
                EnemySpawnManager.Instance.EnemySpawned += OnEnemySpawned;
                EnemySpawnManager.Instance.ReaperSpawned += OnReaperSpawned;
                ScreenGaugesController.Instance.pauseButton.GetComponent<TouchButton>().ButtonDownEvent += OnPauseButtonDown;
                continueButton.ButtonDownEvent += OnContinueButton;
                okButton.ButtonDownEvent += OnOkButtonClicked;
                skipButton.ButtonDownEvent += OnSkipButtonClicked;
            }, false));
        }
    }

    /// <summary>
    /// Only the states listed here react to direct input. The slot-select, kill-and-collect,
    /// SpecialThrow and Finished states advance through slot callbacks, coroutines and timers.
    /// Unity runs Update before resuming yield-null coroutines, so a press seen here in a frame is
    /// also seen by a WaitForClick poll in that same frame.
    /// </summary>
    void Update() {
        Rewired.Player rePlayer = GameManager.Instance.PlayerInput;
        switch(tutorialState) {
            case TutorialState.Jump:
                // Subscribes on a Jump press while in this state. OnGroundAction removes itself on
                // the first landing, and a handler added by an earlier press is dropped first, so
                // extra presses before landing add no duplicate.
                if(rePlayer.GetButtonDown("Jump")) {
                    var platformBehaviour = GameManager.Instance.PlayerInfo.PlayerController.PlatformBehaviour;
                    platformBehaviour.GroundedAction -= OnGroundAction;
                    platformBehaviour.GroundedAction += OnGroundAction;
                }
                break;
            // Moving to Delay first means a press on a later frame cannot start a second chain
            // while the first is running.
            case TutorialState.Attack:
                if(rePlayer.GetButtonDown("Attack")) {
                    tutorialState = TutorialState.Delay;
                    OnAttackFinishedAction(TutorialState.WeaponSlotSelect, TutorialState.Throw);
                }
                break;
            case TutorialState.Throw:
                if(rePlayer.GetButtonDown("Throw")) {
                    tutorialState = TutorialState.Delay;
                    OnThrowFinishedAction(TutorialState.GenericSlotSelect, TutorialState.KillEnemyCollectSoul);
                }
                break;
            case TutorialState.SpecialPower:
                if(rePlayer.GetButtonDown("SpecialPower")) {
                    tutorialState = TutorialState.Delay;
                    clickHand.SetActive(false);
                    OnSpecialPowerAction(TutorialState.SpecialAttack);
                }
                break;
            case TutorialState.SpecialAttack:
                // The attack counts only while the special power is not cooled down, which
                // presumably means after it has been triggered.
                if(rePlayer.GetButtonDown("Attack") && GameManager.Instance.PlayerInfo.PlayerController.isSpecialPowerCooledDown == false) {
                    tutorialState = TutorialState.Delay;
                    OnSpecialPowerAttackFinishedAction(TutorialState.SpecialThrow);
                }
                break;
            case TutorialState.FeedLightStone:
                // Reacts on release, unlike the other cases, which react on press.
                if(rePlayer.GetButtonUp("HealLightStone")) {
                    tutorialState = TutorialState.Delay;
                    OnHealLightStone(TutorialState.Finished);
                }
                break;
        }
    }

    /// <summary>
    /// The OK button is hidden, so this first message can end only on a Jump press, polled every
    /// frame. The button is shown again after the wait.
    /// </summary>
    private void OnJumpBefore() {
        okButton.gameObject.SetActive(false);
        StartCoroutine(WaitForClick(() => {
            if(GameManager.Instance.PlayerInput.GetButtonDown("Jump")) {
                okButtonClicked = true;
            }
        },
        () => {
            OnJump();
            weaponSlotTouchRegionDisabler.SetActive(true);
        },
        () => {
            okButton.gameObject.SetActive(true);
        }));
    }

    /// <summary>
    /// Removes itself on the first landing, then prompts for Attack. The state is set to Attack
    /// before the wait, so one Attack press both ends this wait's poll and fires Update's Attack
    /// case.
    /// </summary>
    private void OnGroundAction() {
        var platformBehaviour = GameManager.Instance.PlayerInfo.PlayerController.PlatformBehaviour;
        platformBehaviour.GroundedAction -= OnGroundAction;
        okButton.gameObject.SetActive(false);
        StartCoroutine(WaitForClick(() => {
            if(GameManager.Instance.PlayerInput.GetButtonDown("Attack")) {
                okButtonClicked = true;
            }
        },
        () => {
            OnAttack();
            attackButton.gameObject.SetActive(true);
            clickHand.transform.position = attackButton.targetGraphic.transform.position;
            tutorialState = TutorialState.Attack;
        },
        () => {
            okButton.gameObject.SetActive(true);
        }));
    }

    /// <summary>
    /// After one second, the free-items notice waits for OK. A wait's own cleanup hides the text,
    /// so the next prompt is started 0.1 seconds later, once that cleanup has run. The weapon-slot
    /// prompt hides OK and polls nothing, so only OnWeaponItemSelected can end it. Without any
    /// weapon item, the flow goes straight to the throw prompt.
    /// </summary>
    private void OnAttackFinishedAction(TutorialState nextTutorialStateWithSlotItem, TutorialState nextTutorialStateWithoutSlotItem) {
        StartCoroutine(RunDelayedCoroutine(1.0f, () => {
            StartCoroutine(WaitForClick(null,
                () => {
                    clickHand.SetActive(false);
                    OnFreeItemsForTutorial();
                },
                () => {
                    StartCoroutine(RunDelayedCoroutine(0.1f, () => {
                        okButton.gameObject.SetActive(false);
                        StartCoroutine(WaitForClick(null,
                        () => {
                            throwButton.gameObject.SetActive(true);
                            // Finds the first slot holding a weapon, then a different slot that
                            // also holds one, so both can be pointed at.
                            GaugeInventorySlotItemController weaponSlot = slotItemControllers.Find(x => x.InventorySlot.InventoryItem != null && x.InventorySlot.InventoryItem.mainItemType == InventoryItemType.Weapon);
                            GaugeInventorySlotItemController secondWeaponSlot = slotItemControllers.Find(x => x.InventorySlot.InventoryItem != null && x.InventorySlot.InventoryItem.mainItemType == InventoryItemType.Weapon && weaponSlot != x);
                            if(weaponSlot != null) {
                                clickHand.SetActive(true);
                                clickHand.transform.position = weaponSlot.GetComponent<RectTransform>().position;
                                clickHandClone.SetActive(true);
                                clickHandClone.transform.position = secondWeaponSlot.GetComponent<RectTransform>().position;
                                OnSelectWeaponSlot();
                                weaponSlotTouchRegionDisabler.SetActive(false);
                                tutorialState = nextTutorialStateWithSlotItem;
                            }
                            else {
                                SlotClicked(nextTutorialStateWithoutSlotItem);
                            }
                        },
                        () => {
                            okButton.gameObject.SetActive(true);
                        }));
                    }, false));
                })
            );
        }, false));
    }

    /// <summary>
    /// Acts only during WeaponSlotSelect, so slot taps at any other time leave the flow unchanged.
    /// </summary>
    private void OnWeaponItemSelected(GaugeInventorySlotItemController slot) {
        if(tutorialState == TutorialState.WeaponSlotSelect) {
            okButtonClicked = true;
            tutorialState = TutorialState.Delay;
            // Shows the next message once this click has ended the weapon slot's wait.
            StartCoroutine(RunDelayedCoroutine(0.1f, () => {
                SlotClicked(TutorialState.Throw);
            }, false));
        }
    }

    /// <summary>
    /// Ends the item-slot wait and shows the kill-and-collect prompt a second later.
    /// KillEnemyCoroutine starts at once so it can begin watching the soul count.
    /// </summary>
    private void OnGenericItemSelected(GaugeInventorySlotItemController slot) {
        if(tutorialState == TutorialState.GenericSlotSelect) {
            okButtonClicked = true;
            clickHand.SetActive(false);
            tutorialState = TutorialState.Delay;
            StartCoroutine(RunDelayedCoroutine(1.0f, () => {
                SlotClicked(TutorialState.KillEnemyCollectSoul);
            }, false));
            StartCoroutine(KillEnemyCoroutine(TutorialState.SpecialPower));
        }
    }

    /// <summary>
    /// Opens the next prompt after a slot step, or in its place when no matching item exists. Each
    /// case resets the flag before waiting, so a flag left set earlier cannot end the new wait at
    /// once.
    /// </summary>
    private void SlotClicked(TutorialState nextTutorialState) {
        switch(nextTutorialState) {
            case TutorialState.Throw:
                OnThrow();
                throwTouchRegionDisabler.SetActive(false);
                clickHand.transform.position = throwButton.targetGraphic.transform.position;
                clickHandClone.SetActive(false);
                // The Throw case sets the state to Throw before waiting. Update's Throw case and
                // this poll therefore both see the same Throw press.
                okButtonClicked = false;
                StartCoroutine(WaitForClick(
                    () => {
                        if(GameManager.Instance.PlayerInput.GetButtonDown("Throw")) {
                            okButtonClicked = true;
                        }
                    },
                    () => {
                        tutorialState = nextTutorialState;
                        Time.timeScale = 0;
                    }));
                break;
            case TutorialState.KillEnemyCollectSoul:
                // OK is shown here because this prompt ends on OK rather than on a game input.
                okButton.gameObject.SetActive(true);
                okButtonClicked = false;
                StartCoroutine(WaitForClick(null,
                () => {
                    OnKillEnemyAndCollectSoul();
                    throwTouchRegionDisabler.SetActive(true);
                    tutorialState = nextTutorialState;
                    Time.timeScale = 0;
                }));
                break;
        }
    }

    /// <summary>
    /// After one second, hides OK and prompts for the item slot, unlocking it, so this wait ends
    /// only through OnGenericItemSelected. The special power button is revealed whichever branch is
    /// taken.
    /// </summary>
    private void OnThrowFinishedAction(TutorialState nextTutorialStateWithSlotItem, TutorialState nextTutorialStateWithoutSlotItem) {
        StartCoroutine(RunDelayedCoroutine(1f, () => {
            okButton.gameObject.SetActive(false);
            StartCoroutine(WaitForClick(null,
            () => {
                OnSelectGenericSlot();
                GaugeInventorySlotItemController genericItemSlotController = slotItemControllers.Find(x => x.InventorySlot.InventoryItem != null && x.InventorySlot.InventoryItem.mainItemType == InventoryItemType.Generic);
                if(genericItemSlotController != null) {
                    genericItemSlotController.GetComponent<TouchButton>().interactable = true;
                    clickHand.transform.position = genericItemSlotController.GetComponent<RectTransform>().position;
                    tutorialState = nextTutorialStateWithSlotItem;
                }
                else {
                    SlotClicked(nextTutorialStateWithoutSlotItem);
                }
                specialPowerButton.gameObject.SetActive(true);
            },
            () => {
                throwTouchRegionDisabler.SetActive(true);
                okButton.gameObject.SetActive(true);
            }));
        }, false));
    }
    /// <summary>
    /// Half a second after the special power press, prompts for the primary special attack. The
    /// state is set before the wait, so an Attack press is handled both here and by Update's
    /// SpecialAttack case.
    /// </summary>
    private void OnSpecialPowerAction(TutorialState nextTutorialState) {
        StartCoroutine(RunDelayedCoroutine(0.5f, () => {
            okButton.gameObject.SetActive(false);
            StartCoroutine(WaitForClick(() => {
                if(GameManager.Instance.PlayerInput.GetButtonDown("Attack")) {
                    okButtonClicked = true;
                }
            },
                 () => {
                     OnSpecialAttack();
                     attackTouchRegionDisabler.SetActive(false);
                     clickHand.SetActive(true);
                     clickHand.transform.position = attackButton.targetGraphic.transform.position;
                     tutorialState = nextTutorialState;
                 },
                 () => {
                     okButton.gameObject.SetActive(true);
                 }));
        }, false));
    }

    /// <summary>
    /// Waits two seconds, then prompts for the secondary attack, which ends on a Throw press. The
    /// state moves to SpecialThrow only after the click. Update has no case for it, so the flow
    /// goes on by timer through OnSpecialPowerThrowFinishedAction.
    /// </summary>
    private void OnSpecialPowerAttackFinishedAction(TutorialState nextTutorialState) {
        StartCoroutine(RunDelayedCoroutine(2.0f, () => {
            StartCoroutine(WaitForClick(() => {
                if(GameManager.Instance.PlayerInput.GetButtonDown("Throw")) {
                    okButtonClicked = true;
                }
            },
            () => {
                OnSpecialThrow();
                okButton.gameObject.SetActive(false);
                throwTouchRegionDisabler.SetActive(false);
                clickHand.SetActive(true);
                clickHand.transform.position = throwButton.targetGraphic.transform.position;
            },
            () => {
                tutorialState = nextTutorialState;
                OnSpecialPowerThrowFinishedAction(TutorialState.KillEnemyCollectSoulSecond);
            }));
        }, false));
    }
    /// <summary>
    /// Two seconds later, shows the second kill-and-collect prompt with OK. After OK,
    /// KillEnemyCoroutine watches the souls and moves on to FeedLightStone.
    /// </summary>
    private void OnSpecialPowerThrowFinishedAction(TutorialState nextTutorialState) {
        StartCoroutine(RunDelayedCoroutine(2.0f, () => {
            clickHand.SetActive(false);
            StartCoroutine(WaitForClick(null,
            () => {
                OnKillEnemyAndCollectSoul();
                okButton.gameObject.SetActive(true);
            },
            () => {
                tutorialState = nextTutorialState;
                StartCoroutine(KillEnemyCoroutine(TutorialState.FeedLightStone));
            }));
        }, false));
    }
    /// <summary>
    /// Plays the closing messages. Each one waits for OK, and each next message starts 0.1 seconds
    /// after the previous wait so that wait's cleanup does not hide it. The last one calls
    /// Clear(true).
    /// </summary>
    private void OnHealLightStone(TutorialState nextTutorialState) {
        StartCoroutine(WaitForClick(null,
        () => {
            OnFeedLightStoneWithHealth();
            DestroyArrows();
            clickHand.SetActive(true);
            clickHand.transform.position = healLightStoneButton.targetGraphic.transform.position;
        },
        () => {
            StartCoroutine(RunDelayedCoroutine(0.1f, () => {
                StartCoroutine(WaitForClick(null,
                () => {
                    OnTimerIsRunningForBigReaper();
                    clickHand.SetActive(true);
                    // Rotate is relative to the current rotation, so the pointer is flipped once,
                    // before it moves to the reaper counter.
                    clickHand.transform.Rotate(0, 180, 180);
                    clickHand.transform.position = reaperCounter.transform.position;
                    tutorialState = nextTutorialState;
                },
                () => {
                    StartCoroutine(RunDelayedCoroutine(0.1f, () => {
                        StartCoroutine(WaitForClick(null,
                        () => {
                            clickHand.SetActive(false);
                            OnCrystalGetsTotallyCorrupted();
                        },
                        () => {
                            StartCoroutine(RunDelayedCoroutine(0.1f, () => {
                                StartCoroutine(WaitForClick(null,
                                () => {
                                    clickHand.SetActive(false);
                                    OnCongrats();
                                },
                                () => {
                                    Clear(true);
                                }));
                            }, false));
                        }));
                    }, false));
                }));
            }, false));

        }));
    }

    private void OnOkButtonClicked() {
        okButtonClicked = true;
    }

    /// <summary>
    /// Skipping counts as completing, so the tutorial will not start again on later loads.
    /// </summary>
    private void OnSkipButtonClicked() {
        Clear(true);
    }

    /// <summary>
    /// Pauses time, blocks the move buttons and shows the text. Blockers already collected are
    /// switched on again, and ButtonDisabler also adds those for the current state.
    /// </summary>
    private void ShowMessage(string message) {
        Time.timeScale = 0;
        moveButtonsDisablerPanel.SetActive(true);
        tutorialText.transform.parent.gameObject.SetActive(true);
        tutorialText.text = message;
        if(disablerButtons.Count > 0) {
            ButtonDisabler(true);
        }
    }

    private void OnJump() {
        ShowMessage("Tap Jump Button.");
    }

    private void OnAttack() {
        ShowMessage("Tap Attack Button.");
    }

    private void OnFreeItemsForTutorial() {
        ShowMessage("We have given some free items to you for Tutorial only.\n\n" +
            "Those items will be removed after Tutorial ends.");
    }

    private void OnSelectWeaponSlot() {
        ShowMessage("Tap Weapon Slot.");
    }

    private void OnThrow() {
        ShowMessage("Tap Throw Button.");
    }

    private void OnSelectGenericSlot() {
        ShowMessage("Tap Item Slot.\n(Shield Orb)");
    }

    private void OnSpecialThrow() {
        ShowMessage("Tap Secondary Special Attack Button.");
    }

    private void OnSpecialAttack() {
        ShowMessage("Tap Primary Special Attack Button.");
    }

    private void OnEnemyKilledAndSoulCollected() {
        ShowMessage("Tap Special Power Button.");
    }

    private void OnKillEnemyAndCollectSoul() {
        ShowMessage("Kill Enemies and Collect Souls.");
    }
    private void OnEnemyKilledAndSoulCollectedSecond() {
        ShowMessage("Now.. Feed the Crystal.");
    }

    private void OnFeedLightStoneWithHealth() {
        ShowMessage("If you have no souls left, you can tap again to " +
                   "feed the Crytal with your health.");
    }

    private void OnTimerIsRunningForBigReaper() {
        ShowMessage("When timer reachs zero, Reaper gets spawned! You must fill the Crystal before time runs out.");
    }

    private void OnCrystalGetsTotallyCorrupted() {
        ShowMessage("If one of the Crystals in the level gets totally corrupted, game will be over.");
    }

    private void OnCongrats() {
        ShowMessage("Congratulations... Now.. You are ready to fight! \n\n" +
                    "You can turn on Tutorial again via Options menu.");
    }


    /// <summary>
    /// Places an arrow over each spawned enemy. Only the latest enemy is kept in enemyControl, so
    /// later unsubscribes reach that enemy only.
    /// </summary>
    private void OnEnemySpawned(EnemyControllerBase enemy) {
        CreateArrow(enemy.gameObject);
        enemy.SoulSpawned += OnSoulSpawned;
        enemyControl = enemy;
    }

    /// <summary>
    /// Marks only souls spawned during the first kill-and-collect step, in red, 1.5 units above the
    /// soul. The handler unsubscribes from the last spawned enemy only when that enemy is the one
    /// that died.
    /// </summary>
    private void OnSoulSpawned(TransferDeadParticleEffectController soul) {
        if(tutorialState == TutorialState.KillEnemyCollectSoul) {
            float arrowDistance = 1.5f;
            float heightForArrow = soul.transform.position.y;
            Vector2 arrowPosition = new Vector2(soul.transform.position.x, heightForArrow + arrowDistance);
            GameObject arrowInWorld = Instantiate(arrow);
            arrowInWorld.GetComponent<SpriteRenderer>().color = Color.red;
            arrowList.Add(arrowInWorld);
            arrowInWorld.transform.position = arrowPosition;
            arrowInWorld.transform.parent = soul.transform.parent;
        }
        if(enemyControl.enemyAnimator.IsDead)
            enemyControl.SoulSpawned -= OnSoulSpawned;
    }

    /// <summary>
    /// Marks only the first reaper, because the handler removes itself.
    /// </summary>
    private void OnReaperSpawned(BigReaperController reaper) {
        CreateArrow(reaper.gameObject);
        EnemySpawnManager.Instance.ReaperSpawned -= OnReaperSpawned;
    }

    /// <summary>
    /// The pause and continue buttons hide and restore the skip button and the pointer, so neither
    /// shows over the pause menu.
    /// </summary>
    private void OnContinueButton() {
        skipButton.gameObject.SetActive(true);
        clickHand.gameObject.SetActive(true);
    }

    private void OnPauseButtonDown() {
        skipButton.gameObject.SetActive(false);
        clickHand.gameObject.SetActive(false);
    }

    void ArrowCreateForLightStone() {
        CreateArrow(lightStone);
    }

    /// <summary>
    /// Places the arrow one and a half sprite heights above the target's origin, using the first
    /// SpriteRenderer found on the target or its children. For example, a sprite 2 units tall at y
    /// = 5 puts the arrow at y = 8. The arrow is parented to the target so it follows it.
    /// </summary>
    private void CreateArrow(GameObject targetObj){
        float arrowDistance = targetObj.GetComponentInChildren<SpriteRenderer>().bounds.size.y;
        float heightForArrow = targetObj.transform.position.y;
        Vector2 arrowPosition = new Vector2(targetObj.transform.position.x, heightForArrow + (arrowDistance * 1.5f));
        GameObject arrowInWorld = Instantiate(arrow);
        arrowList.Add(arrowInWorld);
        arrowInWorld.transform.position = arrowPosition;
        arrowInWorld.transform.parent = targetObj.transform;
    }

    /// <summary>
    /// Ends the tutorial from any state. It restores the buttons, hides every child of this object,
    /// removes arrows and handlers, and records the outcome.
    /// </summary>
    private void Clear(bool tutorialFinishedSuccesfully) {
        SetAllButtonsActive(true);
        pauseTouchRegionDisabler.SetActive(false);
        Transform[] children = gameObject.transform.GetChildren();
        for(var i = 0; i < children.Length; i++)
            children[i].gameObject.SetActive(false);

        DestroyArrows();
        disablerButtons.Clear();
        tutorialState = TutorialState.Finished;

        EnemySpawnManager.Instance.EnemySpawned -= OnEnemySpawned;
        EnemySpawnManager.Instance.ReaperSpawned -= OnReaperSpawned;
        ScreenGaugesController.Instance.pauseButton.GetComponent<TouchButton>().ButtonDownEvent -= OnPauseButtonDown;
        continueButton.ButtonDownEvent -= OnContinueButton;
        okButton.ButtonDownEvent -= OnOkButtonClicked;
        skipButton.ButtonDownEvent -= OnSkipButtonClicked;

        // The player may already be gone here, for example after a game over.
        if(GameManager.Instance.PlayerInfo != null && GameManager.Instance.PlayerInfo.PlayerController) {
            GameManager.Instance.PlayerInfo.PlayerController.GaugeController.SetTutorialStatesForInventorySlots(false);
        }
        GamePlayObserver.Instance.IsTutorialPlayed = tutorialFinishedSuccesfully;
        ScreenGaugesController.Instance.InGameMenuLocked = false;
        // Stopping the coroutines also drops any WaitForClick whose cleanup never ran, so time
        // scale is restored here directly. SaveSettings runs last, after the played flag is set.
        StopAllCoroutines();
        Time.timeScale = 1;
        SaveManager.SaveSettings();
    }

    /// <summary>
    /// Re-enables Update. The children hidden by OnLevelUpStart come back only while the tutorial
    /// is unfinished.
    /// </summary>
    private void OnLevelUpEnd() {
        enabled = true;
        if(GamePlayObserver.Instance.IsTutorialPlayed == false) {
            for(int i = 0; i < tutorialActiveObjects.Count; i++) {
                tutorialActiveObjects[i].SetActive(true);
            }
        }
    }

    /// <summary>
    /// Acts only while the tutorial is unfinished. Clear(false) leaves the played flag false, so
    /// the start conditions can hold again on a later load.
    /// </summary>
    private void OnGameOver() {
        if(GamePlayObserver.Instance.IsTutorialPlayed == false) {
            disablerButtons.Clear();
            EnemySpawnManager.Instance.EnemySpawned -= OnEnemySpawned;
            EnemySpawnManager.Instance.ReaperSpawned -= OnReaperSpawned;
            ScreenGaugesController.Instance.pauseButton.GetComponent<TouchButton>().ButtonDownEvent -= OnPauseButtonDown;
            continueButton.ButtonDownEvent -= OnContinueButton;
            GameManager.Instance.GameOverAction -= OnGameOver;
            
            Clear(false);
        }
    }

    /// <summary>
    /// Hides the tutorial during a level-up and records which children were visible, so
    /// OnLevelUpEnd can restore exactly those. The list is cleared first, so objects from earlier
    /// level-ups are not shown again.
    /// </summary>
    private void OnLevelUpStart() {
        enabled = false;
        tutorialActiveObjects.Clear();
        Transform[] children = gameObject.transform.GetChildren();
        for(var i = 0; i < children.Length; i++) {
            if(children[i].gameObject.activeInHierarchy) {
                tutorialActiveObjects.Add(children[i].gameObject);
            }
            children[i].gameObject.SetActive(false);
        }
    }

    private void DestroyArrows() {
        foreach(GameObject currentArrow in arrowList) {
            if(currentArrow != null) {
                Destroy(currentArrow);
            }
        }
    }

    private void SetAllButtonsActive(bool active) {
        attackButton.gameObject.SetActive(active);
        throwButton.gameObject.SetActive(active);
        specialPowerButton.gameObject.SetActive(active);
        healLightStoneButton.gameObject.SetActive(active);
    }

    /// <summary>
    /// Adds the blockers for the current state, then sets every collected blocker, old and new, to
    /// the given value. ShowMessage calls this only when the list is non-empty, so the first
    /// entries come from the ButtonDisabler(false) at the end of a wait. For example, the first
    /// wait ends in state Jump, which adds the weapon-slot and jump blockers and switches them off.
    /// </summary>
    private void ButtonDisabler(bool active) {
        switch(tutorialState) {
            case TutorialState.Jump:
                disablerButtons.Add(weaponSlotTouchRegionDisabler);
                disablerButtons.Add(jumpTouchRegionDisabler);
                break;
            case TutorialState.Delay:
                disablerButtons.Add(attackTouchRegionDisabler);
                disablerButtons.Add(throwTouchRegionDisabler);
                break;
            case TutorialState.WeaponSlotSelect:
                disablerButtons.Add(weaponSlotTouchRegionDisabler);
                break;
            case TutorialState.GenericSlotSelect:
                disablerButtons.Add(throwTouchRegionDisabler);
                break;
            case TutorialState.KillEnemyCollectSoul:
                disablerButtons.Add(genericSlotTouchRegionDisabler);
                break;
            case TutorialState.SpecialPower:
                disablerButtons.Add(weaponSlotTouchRegionDisabler);
                break;
            case TutorialState.SpecialThrow:
                disablerButtons.Add(specialPowerTouchRegionDisabler);
                break;
            case TutorialState.KillEnemyCollectSoulSecond:
                disablerButtons.Add(throwTouchRegionDisabler);
                disablerButtons.Add(healLightStoneTouchRegionDisabler);
                break;
        }
        if(disablerButtons.Count > 0) {
            for(int i = 0; i < disablerButtons.Count; i++) {
                disablerButtons[i].SetActive(active);
            }
        }
    }

    /// <summary>
    /// Runs actionBeforeClick once, then calls clickButton every frame until the flag is set. The
    /// yield-null loop keeps polling while time scale is 0. It then consumes the flag and runs
    /// actionAfterClick, followed by the cleanup.
    /// </summary>
    private IEnumerator WaitForClick(Action clickButton, Action actionBeforeClick, Action actionAfterClick = null) {
        if(actionBeforeClick != null) {
            actionBeforeClick();
        }
        while(okButtonClicked == false) {
            if(clickButton != null)
                clickButton();
            yield return null;
        }
        okButtonClicked = false;
        if(actionAfterClick != null) {
            actionAfterClick();
        }
        // This cleanup runs after actionAfterClick. A message shown directly from that action
        // would be hidden at once, which is why the next messages are started after a short delay.
        ButtonDisabler(false);
        moveButtonsDisablerPanel.SetActive(false);
        tutorialText.transform.parent.gameObject.SetActive(false);
        Time.timeScale = 1;
    }

    /// <summary>
    /// Waits until the player's souls reach the special power's cost, or until the player is gone.
    /// With a cost of 10 and 7 souls, it keeps yielding. The branch taken depends on the state at
    /// that moment; in any other state it ends without a message.
    /// </summary>
    IEnumerator KillEnemyCoroutine(TutorialState nextTutorialState) {
        var characterProperties = GameManager.Instance.PlayerInfo.PlayerController.CharacterProperties;
        var specialPowerProperties = GameManager.Instance.PlayerInfo.PlayerController.specialPowerProperties;

        while(characterProperties.Soul < specialPowerProperties.cost && GameManager.Instance.PlayerInfo != null && GameManager.Instance.PlayerInfo.PlayerController) {
            yield return null;
        }
        DestroyArrows();
        EnemySpawnManager.Instance.EnemySpawned -= OnEnemySpawned;
        // Removes the soul handler from the most recently spawned enemy only.
        enemyControl.SoulSpawned -= OnSoulSpawned;

        // Hides OK so only a SpecialPower press ends this wait. The state is set before the wait,
        // so Update's SpecialPower case sees the same press.
        if(tutorialState == TutorialState.KillEnemyCollectSoul) {
            okButton.gameObject.SetActive(false);
            yield return WaitForClick(() => {
                if(GameManager.Instance.PlayerInput.GetButtonDown("SpecialPower")) {
                    okButtonClicked = true;
                }
            },
            () => {
                OnEnemyKilledAndSoulCollected();
                specialPowerButton.gameObject.SetActive(true);
                clickHand.SetActive(true);
                clickHand.transform.position = specialPowerButton.targetGraphic.transform.position;
                tutorialState = nextTutorialState;
            },
                  () => {
                      okButton.gameObject.SetActive(true);
                  });
        }

        else if(tutorialState == TutorialState.KillEnemyCollectSoulSecond) {
            // FeedLightStone is set only after the HealLightStone press ends this wait. Update
            // checks that state for a release, so letting go of that same press can already start
            // OnHealLightStone.
            yield return WaitForClick(() => {
                if(GameManager.Instance.PlayerInput.GetButtonDown("HealLightStone")) {
                    okButtonClicked = true;
                }
            },
            () => {
                OnEnemyKilledAndSoulCollectedSecond();
                healLightStoneButton.gameObject.SetActive(true);
                ArrowCreateForLightStone();
            },
            () => {
                clickHand.SetActive(true);
                clickHand.transform.position = healLightStoneButton.targetGraphic.transform.position;
                tutorialState = nextTutorialState;
            });
        }
    }
}
