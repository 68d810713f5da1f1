/*
 * Drives the engine by hand with Engine.Run and Engine.Frame to check the timing rules that the
 * project's helpers rely on. It covers delays and lerps that follow Time.timeScale unless asked to
 * use real time, chained delays, an eased change of the time scale, the fade screen's restartable
 * sequence while the game is paused, and a pool that takes its objects back after a second. Most
 * tests start their coroutines on a bare host made by NewHost; the pool test builds its own
 * object. Tests that depend on the time scale set it themselves before running the engine.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The engine's timing, lifecycle and coroutine rules, through the project's classes that lean on them.
/// </summary>
public class EngineTests
{
    /// <summary>
    /// An empty subclass, so the tests can add a component that carries CustomMonoBehaviour's
    /// coroutine helpers and start coroutines on it.
    /// </summary>
    class Host : CustomMonoBehaviour { }

    /// <summary>
    /// Resets the engine first and only then adds a new Host on a new GameObject, which the caller
    /// starts its coroutines on.
    /// </summary>
    static Host NewHost()
    {
        Engine.Reset();
        return new GameObject("Host").AddComponent<Host>();
    }

    [Fact]
    public void DelaysFollowScaledTimeUnlessTheyAskForRealTime()
    {
        var host = NewHost();
        // At half speed, 1.5 s of real time is 0.75 s of game time: the real-time 1 s delay has
        // fired and the scaled one has not. Another 0.6 s of real time adds 0.3 s, giving 0.75 +
        // 0.3 = 1.05 s of game time, which passes the scaled delay's 1 s.
        Time.timeScale = 0.5f;
        bool scaled = false, real = false;
        host.StartCoroutine(host.RunDelayedCoroutine(1f, () => scaled = true));
        host.StartCoroutine(host.RunDelayedCoroutine(1f, () => real = true, true));
        Engine.Run(1.5f);
        Assert.True(real);
        Assert.False(scaled);
        Engine.Run(0.6f);
        Assert.True(scaled);
    }

    [Fact]
    public void WhenTimeStopsScaledWaitsAndLerpsHoldAndRealTimeOnesGoOn()
    {
        var host = NewHost();
        // With the scale at zero, 2 s of real time finishes the real-time lerp at 1. The scaled
        // lerp stays at its start value 0, and the scaled 0.5 s delay does not fire.
        Time.timeScale = 0f;
        float scaledLerp = -1f, realLerp = -1f;
        bool waited = false;
        host.StartCoroutine(host.LerpCoroutine(v => scaledLerp = v, durationInSeconds: 1f));
        host.StartCoroutine(host.LerpCoroutine(v => realLerp = v, durationInSeconds: 1f, useRealTime: true));
        host.StartCoroutine(host.RunDelayedCoroutine(0.5f, () => waited = true));
        Engine.Run(2f);
        Assert.Equal(0f, scaledLerp);
        Assert.Equal(1f, realLerp);
        Assert.False(waited);
        // Back at normal speed, 1.1 s covers both the scaled lerp's 1 s and the 0.5 s delay.
        Time.timeScale = 1f;
        Engine.Run(1.1f);
        Assert.Equal(1f, scaledLerp);
        Assert.True(waited);
    }

    [Fact]
    public void ChainedDelaysRunOneAfterAnother()
    {
        var host = NewHost();
        var done = new List<string>();
        // Each link waits its 0.5 s after the one before it finishes: at 0.7 s only a has run, and
        // at 1.2 s, past 0.5 + 0.5, b has run too.
        host.StartCoroutine(host.RunChainDelayedCoroutine(new DelayedWork(0.5f, () => done.Add("a")), new DelayedWork(0.5f, () => done.Add("b"))));
        Engine.Run(0.7f);
        Assert.Equal(new[] { "a" }, done);
        Engine.Run(0.5f);
        Assert.Equal(new[] { "a", "b" }, done);
    }

    [Fact]
    public void SetTimeScaleEasesTimeDownToTheTarget()
    {
        var host = NewHost();
        // The scale eases towards 0.25 with the 0.05 argument. After 0.1 s it is partway, below
        // 0.99 and not yet at the target, and it must then land on exactly 0.25 within a second.
        host.StartCoroutine(TimeHelper.SetTimeScale(0.25f, 0.05f));
        Engine.Run(0.1f);
        Assert.InRange(Time.timeScale, 0.26f, 0.99f);
        Play.Until(() => Time.timeScale == 0.25f, 1f);
    }

    [Fact]
    public void TheScreenFadesOutAndInWhileTheGameIsPausedAndARestartDropsTheOldFade()
    {
        Play.ToMainMenu();
        var fade = FadeScreenEffectController.Instance;
        var image = fade.GetComponentInChildren<Image>(true);
        // Time is stopped here, so the fade can only progress on real time.
        Time.timeScale = 0f;
        int first = 0;
        bool black = false;
        fade.StartFadeOutFadeInSequence(() => first++, 2f);
        Engine.Run(0.5f);
        // The second start, 0.5 s after the first, replaces the first: the first callback never
        // runs. The second callback runs within 1.1 s while the image is fully opaque, and within
        // a further second the image is hidden and transparent again.
        fade.StartFadeOutFadeInSequence(() => black = image.color.a == 1f, 2f);
        Engine.Run(1.1f);
        Assert.Equal(0, first);
        Assert.True(black);
        Assert.True(image.gameObject.activeSelf);
        Engine.Run(1f);
        Assert.False(image.gameObject.activeSelf);
        Assert.Equal(0f, image.color.a);
    }

    [Fact]
    public void HoldingSpacePullsObjectsThatGoBackToThePoolAfterASecond()
    {
        Engine.Reset();
        var test = new GameObject("PoolTest").AddComponent<PoolTest>();
        test.prefab = Engine.NewPrefab("Spawned", typeof(TestSpawnedObject));
        test.transform.position = new Vector3(3f, 4f, 0f);
        // PoolTest pulls one object per frame while Space is held, at its own position, so 45
        // frames give 45 objects at (3, 4, 0).
        Input.SetKey(KeyCode.Space, true);
        for (int i = 0; i < 45; i++) Engine.Frame();
        Input.SetKey(KeyCode.Space, false);
        var pulled = Object.FindObjectsOfType<TestSpawnedObject>();
        Assert.Equal(45, pulled.Length);
        Assert.All(pulled, o => Assert.Equal(new Vector3(3f, 4f, 0f), o.transform.position));
        // FindObjectsOfType finds only active objects, so after about a second none are found. All
        // 45 are still children of one pool parent: they are deactivated, not destroyed.
        Engine.Run(1.1f);
        Assert.Empty(Object.FindObjectsOfType<TestSpawnedObject>());
        Assert.Equal(45, pulled[0].transform.parent.childCount);
    }
}
