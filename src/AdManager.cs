using UnityEngine;
using UnityEngine.Events;
using GoogleMobileAds.Api;
using System;
using System.Collections;

/// <summary>
/// Singleton that keeps one interstitial and the shared rewarded video loaded, and reloads each
/// after it is closed or fails to load.
/// </summary>
public class AdManager : CustomMonoBehaviour
{
    [Space]
    public string androidUnitIdInterstitial;
    public string androidUnitIdRewardVideo;
    public string iosUnitIdInterstitial;
    public string iosUnitIdRewardVideo;

    private static AdManager instance;
    private InterstitialAd interstitialAd;
    private RewardBasedVideoAd rewardBasedVideoAd;
    private Coroutine showInterstitialAdCoroutine;
    private Coroutine showRewardBasedVideoAdCoroutine;
    private string interstitialAdUnitID;
    private string rewardBasedVideoAdUnitID;

    public static AdManager Instance
    { get { return instance; } }

    public System.Action InterstitialAdHandledAction
    { get; set; }
    public System.Action RewardBasedVideoAdHandledAction
    { get; set; }
    public System.Action RewardBasedVideoAdRewardedAction
    { get; set; }

    public bool IsInterstitialAdLoaded
    { get; private set; }
    public bool IsRewardBasedVideoAdLoaded
    { get; private set; }
    public RewardBasedVideoAd RewardBasedVideoAd
    { get { return rewardBasedVideoAd; } }

    [Space]
    public bool testMode = true;

    /// <summary>
    /// Only the first instance becomes the singleton and starts loading. Any later copy stays inert
    /// but is not destroyed.
    /// </summary>
    private void Awake()
    {
        if (!instance)
        {
            instance = this;
            Init();
        }
    }

    private void Init()
    {
        // Each platform requests its own unit IDs.
#if UNITY_IOS
        interstitialAdUnitID = iosUnitIdInterstitial;
        rewardBasedVideoAdUnitID = iosUnitIdRewardVideo;
#else
        interstitialAdUnitID = androidUnitIdInterstitial;
        rewardBasedVideoAdUnitID = androidUnitIdRewardVideo;
#endif
        LoadInterstitialAd();
        InitRewardBasedVideoAd();
    }

    private void InitInterstitialAd()
    {
        // Handlers are detached from the old ad before it is replaced, so events from the
        // discarded object no longer reach this manager.
        RemoveInitInterstitialAdEvents();
        // The replaced ad is destroyed, so its native resources are freed.
        if (interstitialAd != null)
            interstitialAd.Destroy();

        interstitialAd = new InterstitialAd(interstitialAdUnitID);
        interstitialAd.OnAdClosed += OnInterstitialAdClosed;
        interstitialAd.OnAdLoaded += OnInterstitialAdLoaded;
        interstitialAd.OnAdFailedToLoad += OnInterstitialAdFailedToLoad;
    }

    private void RemoveInitInterstitialAdEvents()
    {
        if (interstitialAd != null)
        {
            interstitialAd.OnAdClosed -= OnInterstitialAdClosed;
            interstitialAd.OnAdLoaded -= OnInterstitialAdLoaded;
            interstitialAd.OnAdFailedToLoad -= OnInterstitialAdFailedToLoad;
        }
    }

    private void InitRewardBasedVideoAd()
    {
        // The rewarded video object is a shared singleton, so its handlers are attached only once,
        // here, and never removed.
        rewardBasedVideoAd = RewardBasedVideoAd.Instance;
        rewardBasedVideoAd.OnAdLoaded += OnRewardBasedVideoLoaded;
        rewardBasedVideoAd.OnAdFailedToLoad += OnRewardBasedVideoFailedToLoad;
        rewardBasedVideoAd.OnAdClosed += OnRewardBasedVideoClosed;
        rewardBasedVideoAd.OnAdRewarded += OnRewardBasedVideoRewarded;

        LoadRewardBaseVideoAd();
    }

    public void ShowInterstitialAd()
    {
        // A second request replaces a pending wait, so at most one Show happens per ad type.
        if (showInterstitialAdCoroutine != null)
            StopCoroutine(showInterstitialAdCoroutine);
        showInterstitialAdCoroutine = StartCoroutine(ShowInterstitialAdCoroutine());
    }

    public void ShowRewardBasedVideoAd()
    {
        if (showRewardBasedVideoAdCoroutine != null)
            StopCoroutine(showRewardBasedVideoAdCoroutine);
        showRewardBasedVideoAdCoroutine = StartCoroutine(ShowRewardBasedVideoAdCoroutine());
    }

    public void LoadInterstitialAd()
    {
        // The flag stays false until OnAdLoaded fires for the new request.
        IsInterstitialAdLoaded = false;
        // Every load builds a new InterstitialAd, because an interstitial is not reloaded after it
        // has been shown.
        InitInterstitialAd();
        AdRequest adRequest = CreateAdRequest();
        interstitialAd.LoadAd(adRequest);
    }

    public void LoadRewardBaseVideoAd()
    {
        IsRewardBasedVideoAdLoaded = false;
        AdRequest adRequest = CreateAdRequest();
        rewardBasedVideoAd.LoadAd(adRequest, rewardBasedVideoAdUnitID);
    }

    private AdRequest CreateAdRequest()
    {
        // In test mode this device's identifier is registered as a test device.
        return testMode
            ? new AdRequest.Builder().AddTestDevice(SystemInfo.deviceUniqueIdentifier).Build()
            : new AdRequest.Builder().Build();
    }

    public void FreeUpResources()
    {
        interstitialAd.Destroy();
    }

    private void HandlePostInterstitialAdAction()
    {
        if (InterstitialAdHandledAction != null)
            InterstitialAdHandledAction();
    }

    private void HandlePostRewardBasedVideoAdAction()
    {
        if (RewardBasedVideoAdHandledAction != null)
            RewardBasedVideoAdHandledAction();
    }

    private void HandleRewardBasedVideoAdRewardAction()
    {
        if (RewardBasedVideoAdRewardedAction != null)
            RewardBasedVideoAdRewardedAction();
    }

    /// <summary>
    /// Polls once per frame until the ad is loaded. If loading keeps failing, the coroutine waits
    /// indefinitely, with retries every 10 seconds.
    /// </summary>
    private IEnumerator ShowInterstitialAdCoroutine()
    {
        while (!interstitialAd.IsLoaded())
        {
            yield return null;
        }
        interstitialAd.Show();
    }

    private IEnumerator ShowRewardBasedVideoAdCoroutine()
    {
        while (!rewardBasedVideoAd.IsLoaded())
        {
            yield return null;
        }
        rewardBasedVideoAd.Show();
    }

    private void OnInterstitialAdClosed(object sender, EventArgs e)
    {
        // The reload starts before the callback runs, so a callback that shows the next ad finds a
        // request already pending.
        LoadInterstitialAd();
        HandlePostInterstitialAdAction();
    }

    private void OnInterstitialAdLoaded(object sender, EventArgs e)
    {
        IsInterstitialAdLoaded = true;
    }

    private void OnInterstitialAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
    {
        // A failed load is retried after 10 seconds of scaled time, with no retry limit.
        StartCoroutine(RunDelayedCoroutine(10.0f, () =>
        {
            LoadInterstitialAd();
        }));
    }

    private void OnRewardBasedVideoLoaded(object sender, EventArgs e)
    {
        IsRewardBasedVideoAdLoaded = true;
    }

    private void OnRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs e)
    {
        StartCoroutine(RunDelayedCoroutine(10.0f, () =>
        {
            LoadRewardBaseVideoAd();
        }));
    }

    private void OnRewardBasedVideoClosed(object sender, EventArgs e)
    {
        // Reload comes before the handled callback, the same order as for the interstitial.
        LoadRewardBaseVideoAd();
        HandlePostRewardBasedVideoAdAction();
    }

    private void OnRewardBasedVideoRewarded(object sender, Reward e)
    {
        HandleRewardBasedVideoAdRewardAction();
    }
}
