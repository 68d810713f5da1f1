/*
 * Runs the end-of-level score screen. When enabled it clears and hides its contents, sets the
 * ribbon for a level or world clear, fades the screen in and then runs HandleAnimationCoroutine.
 * That coroutine adds one cell per killed victim type and counts up deaths, souls and coins. Any
 * touch or left mouse press during the sequence sets forceFinish, and later cells then show their
 * final number at once. At the end, either an interstitial ad is shown and its handled event
 * enables the market and continue buttons, or those buttons are enabled directly. The earn-coins
 * button starts a rewarded video whose reward equals the level's coins. Opening the market sets
 * isMarketUiOpen, so the OnEnable/OnDisable pair skips its reset and unsubscribe while the panel
 * is hidden and shown again.
 */
using Rewired;
using Rewired.ComponentControls;
using System;
using System.Collections;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ScorePanelController : CustomMonoBehaviour
{
    [Space]
    public GameObject victimLayout;
    public GameObject victimInfoCellPrefab;
    public GameObject characterUnlockedTextContainer;
    public TextMeshProUGUI ribbonTitleText;
    public TextMeshProUGUI collectedSoulsTitleText;
    public TextMeshProUGUI collectedSoulsText;
    public TextMeshProUGUI collectedCoinsTitleText;
    public TextMeshProUGUI collectedCoinsText;
    public Image coinIconImage;
    public TextMeshProUGUI unlockedCharacterNameText;
    public Image characterPortrait;
    public Image ribbon;
    public TouchButton earnCoinsButton;
    public TouchButton marketButton;
    public TouchButton continueButton;
    [Space]
    public Color ribbonLevelClearedColor;
    public Color ribbonWorldClearedColor;
    public Color counterTextColor;
    [Space]
    public float counterSfxPlayInterval = 0.1f;
    [Space]
    public Animator unlockableCharacterAnimator;

    /// <summary>
    /// Set by any touch or left mouse press seen during the sequence and read by every wait in
    /// HandleAnimationCoroutine; it is cleared only when a new sequence starts.
    /// </summary>
    private bool forceFinish = false;
    private bool isCharacterUnlocked;
    /// <summary>
    /// White with zero alpha; it is the start point of every fade on this panel.
    /// </summary>
    private Color invisibleColor = new Color(1, 1, 1, 0);
    private Color visibleColor = new Color(1, 1, 1, 1);
    /// <summary>
    /// Throttle for the count sound; it stays false while a counterSfxPlayInterval delay is
    /// pending.
    /// </summary>
    private bool canPlayCountSFX = true;
    /// <summary>
    /// True from pressing the market button until pressing continue; while true, enabling and
    /// disabling the panel leaves its results and ad subscriptions untouched.
    /// </summary>
    private bool isMarketUiOpen;
    /// <summary>
    /// Limits the rewarded video to one reward per score screen; OnEnable clears it.
    /// </summary>
    private bool isRewardInCurrentLevelEarned;

    /// <summary>
    /// OnContinueButtonPressed invokes this without a null check, so it must be assigned before
    /// continue can be pressed.
    /// </summary>
    public Action FinishedAction { get; set; }

    void OnEnable()
    {
        // Coming back from the market enables this panel again; returning here keeps the finished
        // results and the earlier ad subscriptions instead of replaying the sequence.
        if (isMarketUiOpen)
        {
            return;
        }

        // Removes the victim cells left from the previous score screen.
        victimLayout.DestroyAllChildren();

        collectedSoulsTitleText.enabled = false;
        collectedSoulsText.enabled = false;

        collectedCoinsTitleText.enabled = false;
        collectedCoinsText.enabled = false;
        coinIconImage.enabled = false;

        SetEarnCoinsButtonEnabled(false);
        SetMarketAndContinueButtonsEnabled(false);
        earnCoinsButton.visible = false;
        isCharacterUnlocked = false;

        canPlayCountSFX = true;

        isRewardInCurrentLevelEarned = false;

        SetCharacterUnlockNotificationVisibility(false);

        // A world change shows the world ribbon, saves the current character and tries to unlock
        // the world's character; the unlock notice is shown only after the counters finish.
        if (LevelManager.Instance.IsWorldChanged)
        {
            ribbon.color = ribbonWorldClearedColor;
            ribbonTitleText.text = string.Format("WORLD {0} COMPLETED!", LevelManager.Instance.WorldIndex);
            SaveManager.SaveCurrentCharacter();
            isCharacterUnlocked = GameManager.Instance.UnlockCharacter(LevelManager.Instance.CurrentWorld.unlockableCharacter);
        }
        else
        {
            ribbon.color = ribbonLevelClearedColor;
            ribbonTitleText.text = string.Format("LEVEL {0} COMPLETED!", LevelManager.Instance.LevelIndexInTheWorld);
        }

        // The animation starts from the fade-in's completion callback rather than immediately.
        FadeScreenEffectController.Instance.FadeInScreen(() =>
        {
            StartCoroutine(HandleAnimationCoroutine());
        }, 1);

        // These subscriptions are removed in OnDisable, and both steps are skipped while the
        // market is open, so each add is paired with one remove.
        AdManager.Instance.RewardBasedVideoAd.OnAdLoaded += OnRewardBasedVideoAdLoaded;
        AdManager.Instance.RewardBasedVideoAdRewardedAction += OnRewardBasedVideoAdRewarded;

        AdManager.Instance.InterstitialAdHandledAction += OnSetContinueButtonEnabled;
    }

    void OnDisable()
    {
        if (isMarketUiOpen)
        {
            return;
        }

        AdManager.Instance.RewardBasedVideoAd.OnAdLoaded -= OnRewardBasedVideoAdLoaded;
        AdManager.Instance.RewardBasedVideoAdRewardedAction -= OnRewardBasedVideoAdRewarded;

        AdManager.Instance.InterstitialAdHandledAction -= OnSetContinueButtonEnabled;
    }

    private void SetCharacterUnlockNotificationVisibility(bool isVisible)
    {
        if (isVisible)
        {
            unlockedCharacterNameText.text = LevelManager.Instance.CurrentWorld.unlockableCharacter.ToString();
            // First throws if no portrait entry matches the world's unlockable character, so
            // playerPortraits needs an entry for every unlockable character.
            characterPortrait.sprite = ScreenGaugesController.Instance.playerPortraits.Where(x => x.playableCharacter == LevelManager.Instance.CurrentWorld.unlockableCharacter).First().portraitImage;
            characterPortrait.SetNativeSize();
            characterUnlockedTextContainer.SetActive(true);
            unlockableCharacterAnimator.SetBool("IsUnlocked", true);
            SoundFxManager.Instance.PlayPlayerLevelUp(1);
        }
        else
        {
            unlockedCharacterNameText.text = string.Empty;
            unlockableCharacterAnimator.SetBool("IsUnlocked", false);
            // Steps the animator once while the container is still active, so it leaves the
            // unlocked state before the container is hidden.
            unlockableCharacterAnimator.Update(Time.deltaTime);
            characterUnlockedTextContainer.SetActive(false);
        }
    }

    private void OnSetContinueButtonEnabled()
    {
        SetMarketAndContinueButtonsEnabled(true);
    }

    public void SetMarketAndContinueButtonsEnabled(bool state)
    {
        continueButton.visible = state;
        continueButton.interactable = state;

        marketButton.visible = state;
        marketButton.interactable = state;
    }

    public void SetEarnCoinsButtonEnabled(bool state)
    {
        earnCoinsButton.interactable = state;
    }

    public void PlayUiCount()
    {
        // After one play, further calls are ignored until the delay re-arms the flag. A counter
        // running from 0 to 50 in one second therefore plays roughly one sound per 0.1 s instead
        // of one per number.
        if (canPlayCountSFX)
        {
            SoundFxManager.Instance.PlayUiCount(1);

            canPlayCountSFX = false;

            StartCoroutine(RunDelayedCoroutine(counterSfxPlayInterval, () => canPlayCountSFX = true));
        }
    }

    public void OnMarketButtonPressed()
    {
        // Switching to the market deactivates this panel through ScreenGaugesController; the flag
        // keeps the enable and disable handlers from resetting anything.
        isMarketUiOpen = true;
        ScreenGaugesController.Instance.GaugesStatus = GaugesStatus.Market;
    }

    public void OnContinueButtonPressed()
    {
        isMarketUiOpen = false;
        // Clears the coin count used by the counter and the reward before control passes to
        // FinishedAction.
        CurrencyManager.Instance.ResetInLevelCollectedCoins();
        FinishedAction.Invoke();
    }

    public void OnEarnCoinsButtonPressed()
    {
        // Disabled before showing so the ad cannot be requested twice; only the ad-loaded event
        // enables it again.
        SetEarnCoinsButtonEnabled(false);
        AdManager.Instance.ShowRewardBasedVideoAd();
    }

    private void OnRewardBasedVideoAdLoaded(object sender, EventArgs e)
    {
        // Enabled only when no reward has been taken on this screen and the level gave at least
        // one coin, since the reward equals the level's coins.
        SetEarnCoinsButtonEnabled(!isRewardInCurrentLevelEarned && CurrencyManager.Instance.CoinsCollectedInLevel > 0);
    }

    private void OnRewardBasedVideoAdRewarded()
    {
        isRewardInCurrentLevelEarned = true;

        // Captured now, so the amount added later is the same amount shown in the dialog.
        var reward = CurrencyManager.Instance.CoinsCollectedInLevel;

        PromptDialogController.Instance.Show(
                  string.Format("Congratulations!\nYou have earned {0} coins!", reward),
                  DialogType.Information, "YES", "NO", "OK", null, null, () =>
                  {
                      CurrencyManager.Instance.AddCoin(reward);

                      // The coin text and the player's coin gauge are refreshed from the managers
                      // after the add.
                      collectedCoinsText.text = CurrencyManager.Instance.CoinsCollectedInLevel.ToString();

                      GameManager.Instance.PlayerInfo.PlayerController.GaugeController.UpdateCoins();
                  });
    }

    private IEnumerator HandleAnimationCoroutine()
    {
        // Each new sequence starts unskipped.
        forceFinish = false;

        var victimList = GamePlayObserver.Instance.CurrentLevelRankInfo.VictimList;

        foreach (var victim in victimList)
        {
            // Victims with no deaths get no cell.
            if (victim.numberOfDeaths < 1)
            {
                continue;
            }

            var victimInfoCellGameObject = Instantiate(victimInfoCellPrefab, victimLayout.transform, false);

            var victimInfoCellController = victimInfoCellGameObject.GetComponent<VictimInfoCellController>();
            victimInfoCellController.victimImage.sprite = victim.sprite;

            if (!forceFinish)
            {
                // Waits for the cell's own entry animation before counting, unless a skip happens
                // in the meantime.
                yield return new WaitUntil(() => victimInfoCellController.IsAnimationFinished || forceFinish);

                var deathCounter = 0;
                var oldDeathCounter = -1;

                yield return LerpCoroutine((t) =>
                {
                    // Scales t by the death count and rounds it; for example, 5 deaths at t = 0.3
                    // gives 1.5, which rounds to 2. Text and sound change only when that integer
                    // changes.
                    deathCounter = Mathf.RoundToInt(t * victim.numberOfDeaths);

                    if (deathCounter != oldDeathCounter)
                    {
                        PlayUiCount();
                        victimInfoCellController.scoreText.text = deathCounter.ToString();
                        oldDeathCounter = deathCounter;
                    }
                },
                  null, () =>
                  {
                      // The stop check runs during the lerp and also detects a skip; the skip then
                      // applies to every later wait in the sequence.
                      if (ReInput.touch.touchCount > 0 || Input.GetMouseButton(0))
                      {
                          forceFinish = true;
                      }

                      return forceFinish;
                  },
                  1);
            }
            else
            {
                // After a skip, remaining cells get their final count with no animation wait.
                victimInfoCellController.scoreText.text = victim.numberOfDeaths.ToString();
            }
        }

        // Souls and then coins reuse CounterCoroutine; the coin call also fades the coin icon in
        // with its title.
        yield return CounterCoroutine(collectedSoulsTitleText, collectedSoulsText,
          GamePlayObserver.Instance.CurrentLevelRankInfo.CurrentLevelTotalSoul);

        // The icon is made transparent before being enabled, so it does not appear at full
        // opacity.
        coinIconImage.color = invisibleColor;
        coinIconImage.enabled = true;
        yield return CounterCoroutine(collectedCoinsTitleText, collectedCoinsText,
          CurrencyManager.Instance.CoinsCollectedInLevel, t => coinIconImage.color = Color.Lerp(invisibleColor, visibleColor, t));

        // Short pause that a tap also ends; after an earlier skip, forceFinish is already true.
        yield return WaitForSecondsCoroutine(1, false, () =>
        {
            if (ReInput.touch.touchCount > 0 || Input.GetMouseButton(0))
            {
                forceFinish = true;
            }

            return forceFinish;
        });

        // The unlock notification appears only after all counters, between the two pauses.
        if (isCharacterUnlocked)
        {
            SetCharacterUnlockNotificationVisibility(true);
        }

        yield return WaitForSecondsCoroutine(1, false, () =>
        {
            if (ReInput.touch.touchCount > 0 || Input.GetMouseButton(0))
            {
                forceFinish = true;
            }

            return forceFinish;
        });

        // If an interstitial is ready it is shown, and the buttons wait for
        // InterstitialAdHandledAction; otherwise they are enabled now.
        if (AdManager.Instance.IsInterstitialAdLoaded)
        {
            AdManager.Instance.ShowInterstitialAd();
        }
        else
        {
            SetMarketAndContinueButtonsEnabled(true);
        }

        earnCoinsButton.visible = true;
        // Earn coins is interactable only if the reward is unused, a rewarded video is loaded and
        // the level gave coins; a later load event can still enable it through
        // OnRewardBasedVideoAdLoaded.
        SetEarnCoinsButtonEnabled(!isRewardInCurrentLevelEarned && AdManager.Instance.IsRewardBasedVideoAdLoaded
          && CurrencyManager.Instance.CoinsCollectedInLevel > 0);
    }

    /// <summary>
    /// Fades a title and its value in with a 0.5 argument, then counts the value from 0 to
    /// targetedCount with a 1 argument. extraLerpAction receives the fade's t so other elements can
    /// fade along.
    /// </summary>
    private IEnumerator CounterCoroutine(TextMeshProUGUI titleText, TextMeshProUGUI valueText, int targetedCount,
      Action<float> extraLerpAction = null)
    {
        titleText.color = invisibleColor;
        titleText.enabled = true;

        valueText.text = "0";
        valueText.color = invisibleColor;
        valueText.enabled = true;

        yield return LerpCoroutine((t) =>
        {
            if (extraLerpAction != null)
            {
                extraLerpAction.Invoke(t);
            }

            titleText.color = Color.Lerp(invisibleColor, visibleColor, t);
            // The value fades toward counterTextColor, while the title fades toward white.
            valueText.color = Color.Lerp(invisibleColor, counterTextColor, t);

        },
          null, () =>
          {
              if (ReInput.touch.touchCount > 0 || Input.GetMouseButton(0))
              {
                  forceFinish = true;
              }

              return forceFinish;
          },
          0.5f);

        var counter = 0;
        var oldCounter = -1;

        yield return LerpCoroutine((t) =>
        {
            // Uses the same rounding as the death counter; for example, 120 coins at t = 0.5 shows
            // 60.
            counter = Mathf.RoundToInt(t * targetedCount);

            if (counter != oldCounter)
            {
                PlayUiCount();
                valueText.text = counter.ToString();
                oldCounter = counter;
            }
        },
          null, () =>
          {
              if (ReInput.touch.touchCount > 0 || Input.GetMouseButton(0))
              {
                  forceFinish = true;
              }

              return forceFinish;
          },
          1);
    }
}
