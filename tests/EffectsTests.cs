/*
 * Exercises the game's sound, music, weather and screen effects and some small UI helpers through
 * the Engine host. Each test boots to the main menu or a level with Play, advances frames with
 * Engine.Run, Engine.Frame or Play.Until, and checks state at chosen moments. Several tests set
 * Time.timeScale to 0 to tell effects that run on unscaled time from those that stop with scaled
 * time. Timings are mostly checked with ranges around a halfway point, and many tests end by
 * asserting that no exception reached the engine.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public class EffectsTests
{
    /// <summary>
    /// A blank 16 by 16 sprite with a centred pivot. The tests compare these sprites only by
    /// identity, so their pixels do not matter.
    /// </summary>
    static Sprite NewSprite() => Sprite.Create(new Texture2D(16, 16), new Rect(0, 0, 16, 16), new Vector2(0.5f, 0.5f));

    [Fact]
    public void MenuSoundsPlayTheirClipsAndAnAttackPicksOneOfItsClips()
    {
        Play.ToMainMenu();
        var fx = SoundFxManager.Instance;
        // A menu move plays the navigate clip at full volume.
        Play.Do("press UiDown");
        Assert.Equal((fx.audioClips.uiNavigate, 1f), (fx.audioSource.LastOneShot, fx.audioSource.LastOneShotVolume));
        // After moving back up and confirming, the last one-shot is the select clip.
        Play.Do("press UiUp", "press UiOk");
        Assert.Equal(fx.audioClips.uiSelect, fx.audioSource.LastOneShot);

        var played = new HashSet<AudioClip>();
        // Thirty attacks at volume 0.5 must all come from the attack clips, and more than one
        // distinct clip must appear, which shows that the clip is picked at random each time.
        for (int i = 0; i < 30; i++) { fx.PlayPlayerAttack(0.5f); played.Add(fx.audioSource.LastOneShot); }
        Assert.Subset(new HashSet<AudioClip>(fx.audioClips.playerAttacks), played);
        Assert.True(played.Count > 1);
        Assert.Equal(0.5f, fx.audioSource.LastOneShotVolume);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheMenuThemeCrossFadesToTheCreditsThemeInRealTime()
    {
        Play.ToMainMenu();
        var music = SoundTrackManager.Instance;
        var menu = music.FadeInAudioSource;
        Assert.Equal((music.mainMenuClip, true, 1f), (menu.clip, menu.isPlaying, menu.volume));
        Assert.False(music.FadeOutAudioSource.isPlaying);

        // With scaled time stopped, the cross-fade still runs, so it works on unscaled time. The
        // credits theme gets the other audio source.
        Time.timeScale = 0;
        music.PlayCreditsTheme();
        var credits = music.FadeInAudioSource;
        Assert.NotSame(menu, credits);
        Engine.Run(0.5f);
        Assert.True(menu.isPlaying && credits.isPlaying);
        // Halfway through, both volumes sit near 0.5, so the fade lasts about one second. By 1.1 s
        // the credits theme is at full volume and the menu source has stopped.
        Assert.InRange(credits.volume, 0.4f, 0.6f);
        Assert.InRange(menu.volume, 0.4f, 0.6f);
        Engine.Run(0.6f);
        Assert.Equal((music.creditsClip, true, 1f), (credits.clip, credits.isPlaying, credits.volume));
        Assert.False(menu.isPlaying);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ALevelStartsARandomThemeOfItsWorldKeepsItWhenPickedAgainAndGameOverFollowsItOnce()
    {
        Play.ToLevel(PlayableCharacter.Ranger);
        var music = SoundTrackManager.Instance;
        Engine.Run(1.5f);
        var theme = music.FadeInAudioSource;
        Assert.Contains(theme.clip, LevelManager.Instance.CurrentWorld.soundTracks);
        Assert.Equal((true, 1f, false), (theme.isPlaying, theme.volume, music.FadeOutAudioSource.isPlaying));
        // Picking the theme again swaps audio sources exactly when the new random clip differs.
        // The same clip keeps its source, so it is not restarted.
        for (int i = 0; i < 10; i++)
        {
            var playing = music.FadeInAudioSource;
            music.PlaySceneMainTheme();
            Assert.Equal(playing.clip == music.FadeInAudioSource.clip, playing == music.FadeInAudioSource);
        }

        Engine.Run(3f);
        theme = music.FadeInAudioSource;
        float played = theme.time;
        Assert.DoesNotContain("GAME OVER", Program.Screen());
        GameOverTextController.Instance.Show();
        music.PlayGameOverTheme();
        Assert.Contains("GameOver: GAME OVER", Program.Screen());
        // The game-over theme records how far the level theme had played before replacing it.
        Assert.Equal(played, music.SoundTrackLastPlayPosition);
        // Half a second before the game-over clip ends it is still playing and the level theme has
        // stopped. A second later nothing plays on the fade-in source, so the clip ran once.
        Engine.Run(music.gameOverClip.length - 0.5f);
        Assert.Equal((music.gameOverClip, true), (music.FadeInAudioSource.clip, music.FadeInAudioSource.isPlaying));
        Assert.False(theme.isPlaying);
        Engine.Run(1f);
        Assert.False(music.FadeInAudioSource.isPlaying);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PausingLowersTheMusicOnceAndContinuingBringsItBack()
    {
        Play.ToMainMenu();
        var music = SoundTrackManager.Instance;
        music.SendToForeground();
        Engine.Run(0.3f);
        Assert.Equal(1f, music.FadeInAudioSource.volume);
        // Scaled time is stopped so that the volume changes are shown to run while the game is
        // paused.
        Time.timeScale = 0;
        music.SendToBackground();
        Engine.Run(0.3f);
        Assert.Equal(0.5f, music.FadeInAudioSource.volume);
        // A second background call keeps the volume at 0.5 instead of lowering it further.
        music.SendToBackground();
        Engine.Run(0.1f);
        Assert.Equal(0.5f, music.FadeInAudioSource.volume);
        music.SendToForeground();
        Engine.Run(0.3f);
        Assert.Equal(1f, music.FadeInAudioSource.volume);
    }

    /// <summary>
    /// Advances the level index and loads the level template scene, then runs 0.1 s of frames so
    /// that the new level can start.
    /// </summary>
    static void NextLevel()
    {
        LevelManager.Instance.GotoNextLevel();
        GameManager.Instance.LoadScene(Level.LevelTemplate);
        Engine.Run(0.1f, Program.FrameTime);
    }

    [Fact]
    public void RainFallsOnRainyLevelsOnlyChangesItsRateEvery10To19SecondsAndStopClearsIt()
    {
        Play.ToLevel(PlayableCharacter.Ranger);
        var effects = SceneEffectManager.Instance;
        var rain = effects.rainEffect;
        Engine.Run(1f);
        // The first level of world 0 has no rain, and the next one does.
        Assert.False(rain.isPlaying);

        float start = Time.time;
        NextLevel();
        Assert.True(rain.isPlaying && rain.particleCount > 0);
        var emission = rain.emission;
        // The rate is zeroed so that the next rate change shows up as soon as its minimum turns
        // positive. The time is measured from before the level change, so it includes the 0.1 s
        // load.
        emission.rateOverTime = new ParticleSystem.MinMaxCurve(0f, 0f);
        Play.Until(() => rain.emission.rateOverTime.constantMin > 0, 30f);
        Assert.InRange(Time.time - start, 10f, 20f);
        var rate = rain.emission.rateOverTime;
        // A drawn minimum of 40 would give a maximum of 200, since the maximum is always five
        // times the minimum.
        Assert.InRange(rate.constantMin, 30f, 99f);
        Assert.Equal(rate.constantMin * 5, rate.constantMax);

        Engine.Run(0.5f);
        Assert.True(rain.particleCount > 0);
        // Stop clears the particles at once, and 20 s later no rate change has restarted the rain.
        effects.Stop();
        Assert.Equal((false, 0), (rain.isPlaying, rain.particleCount));
        Engine.Run(20f);
        Assert.False(rain.isPlaying);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AWorld3LevelsCloudIsSwitchedOffByStopAndOnByPlayAndItsThunderEndsWithoutIt()
    {
        Play.ToMainMenu();
        // With this seed the level's background manager spawns a cloud.
        Random.InitState(1);
        // World index 2 is the third world, whose levels can have the cloud.
        Play.NewGame(PlayableCharacter.Ranger, world: 2);
        var cloud = CloudController.Instance;
        var effects = SceneEffectManager.Instance;
        effects.Stop();
        Assert.False(cloud.gameObject.activeSelf);
        effects.Play();
        Assert.True(cloud.gameObject.activeSelf);

        // A game over destroys the cloud in the middle of the flash; the flash and the bolt still end.
        var flash = FadeBackgroundEffectController.Instance.GetComponent<Image>();
        var bolt = ThunderBoltEffectController.Instance.GetComponent<SpriteRenderer>();
        // The test waits up to 17 s for the thunder bolt to appear before destroying the cloud
        // mid-flash.
        Play.Until(() => bolt.enabled, 17f);
        Object.Destroy(cloud.gameObject);
        Play.Do("wait 0.5");
        Assert.Equal((false, new Color(0, 0, 0, 0), false), (flash.enabled, flash.color, bolt.enabled));
        effects.Stop();
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void RainSplashesFromItsOnePoolWhereItHitsTheGround()
    {
        Play.ToLevel(PlayableCharacter.Ranger, world: 1);
        var rain = SceneEffectManager.Instance.rainEffect;
        var ground = GameObject.FindWithTag(GameManager.TILE_MAP_PLATFORM_TAG);
        // Hits at a height of 1 put splashes at 0.6, and every splash hangs under one pool object
        // whose name appears only once.
        rain.Collide(ground, new Vector3(2, 1, 0), new Vector3(5, 1, 0));
        var splashes = Object.FindObjectsOfType<RainSplashEffectController>();
        Assert.Equal(new[] { new Vector3(2, 0.6f, 0), new Vector3(5, 0.6f, 0) }, splashes.Select(s => s.transform.position));
        var pool = splashes[0].transform.parent;
        Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name == pool.name);
        int size = pool.childCount;

        // After a second the splashes are no longer found, as FindObjectsOfType skips inactive
        // objects. A new hit reuses the first splash without growing the pool.
        Engine.Run(1f);
        Assert.Empty(Object.FindObjectsOfType<RainSplashEffectController>());
        rain.Collide(ground, new Vector3(3, 1, 0));
        Assert.Same(splashes[0], Object.FindObjectsOfType<RainSplashEffectController>().Single());
        Assert.Equal(size, pool.childCount);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ThunderFlashesTheScreenThreeTimes()
    {
        Play.ToMainMenu();
        var thunder = ThunderEffectController.Instance;
        var flash = FadeBackgroundEffectController.Instance.GetComponent<Image>();
        var target = thunder.GetComponent<RawImage>();
        // The coroutine's first step runs at once: the flash turns on white and the target turns
        // grey.
        thunder.StartCoroutine(thunder.ThunderCoroutine());
        Assert.Equal((true, Color.white, new Color(.5f, .5f, .5f, 1f)), (flash.enabled, flash.color, target.color));
        int flashes = 1;
        bool shown = true;
        // The loop counts each time the flash turns on again. The count starts at 1 because it is
        // already on, and over 30 frames it comes to three flashes in all.
        for (int i = 0; i < 30; i++)
        {
            Engine.Frame(Program.FrameTime);
            if (flash.enabled && !shown) flashes++;
            shown = flash.enabled;
        }
        Assert.Equal(3, flashes);
        Assert.Equal((false, new Color(0, 0, 0, 0), Color.white), (flash.enabled, flash.color, target.color));
    }

    [Fact]
    public void TheScreenFadesOutRunsTheActionAtBlackAndFadesInWhilePaused()
    {
        Play.ToMainMenu();
        // With time stopped and a 2 s sequence, the image is half dark at 0.5 s. At 1.1 s the
        // action has run, reading an alpha of exactly 1, and by 2.1 s the image is inactive.
        Time.timeScale = 0;
        var fade = FadeScreenEffectController.Instance;
        var image = fade.GetComponentInChildren<Image>(true);
        float alphaAtAction = -1;
        fade.StartFadeOutFadeInSequence(() => alphaAtAction = image.color.a, 2f);
        Engine.Run(0.5f);
        Assert.True(image.gameObject.activeSelf);
        Assert.InRange(image.color.a, 0.4f, 0.6f);
        Assert.Equal(-1, alphaAtAction);
        Engine.Run(0.6f);
        Assert.Equal(1f, alphaAtAction);
        Engine.Run(1f);
        Assert.False(image.gameObject.activeSelf);
    }

    [Fact]
    public void TheBackgroundDarkensOnScaledTimeAndClearsAgain()
    {
        Play.ToMainMenu();
        var background = FadeBackgroundEffectController.Instance;
        var image = background.GetComponent<Image>();
        bool dark = false;
        Time.timeScale = 0;
        // With scaled time stopped, a whole second of frames leaves the background almost clear
        // and the action unrun, so this fade uses scaled time. Once time runs again, it reaches
        // black and calls the action.
        background.FadeOut(() => dark = true, 1f);
        Engine.Run(1f);
        Assert.Equal((true, false), (image.enabled, dark));
        Assert.InRange(image.color.a, 0f, 0.05f);
        Time.timeScale = 1;
        Engine.Run(1.05f);
        Assert.Equal((true, Color.black), (dark, image.color));
        // A null action is accepted, and the image is disabled once the fade-in ends.
        background.FadeIn(null, 1f);
        Engine.Run(1.05f);
        Assert.False(image.enabled);
    }

    [Fact]
    public void TheSaveIconShowsOnEverySaveAndFadesAway()
    {
        Play.ToMainMenu();
        var icon = SaveIndicatorController.Instance.GetComponent<Image>();
        Assert.False(icon.enabled);
        SaveManager.Save();
        Assert.Equal((true, Color.white), (icon.enabled, icon.color));
        Engine.Run(1f);
        Assert.InRange(icon.color.a, 0.4f, 0.6f);
        // A second save resets the icon to full white. The icon then stays visible 1.5 s later and
        // is gone 2.1 s after that save.
        SaveManager.SaveSettings();
        Assert.Equal(Color.white, icon.color);
        Engine.Run(1.5f);
        Assert.True(icon.enabled);
        Engine.Run(0.6f);
        Assert.False(icon.enabled);
    }

    [Fact]
    public void MessagesShowForTheirTimeAndAnimatedOnesCycleUntilHidden()
    {
        Play.ToMainMenu();
        var message = OnScreenMessageController.Instance;
        Assert.False(message.IsVisible);
        // While a message is shown, its disabler image is active. Both go away once the 2 s have
        // passed.
        message.Show("Unable to save data!", 2f, true);
        Assert.Contains("OnScreenMessage: Unable to save data!", Program.Screen());
        Assert.True(message.disablerImage.gameObject.activeSelf);
        Engine.Run(2.1f);
        Assert.False(message.IsVisible || message.disablerImage.gameObject.activeSelf);

        message.ShowAnimated(new[] { "Wait", "Wait.", "Wait.." }, 0.5f);
        // Frames change every 0.5 s, so 1.2 s shows the third frame and 1.7 s wraps back to the
        // first. After Hide, the text stays on the frame it had.
        Engine.Run(1.2f);
        Assert.Equal((true, "Wait.."), (message.IsVisible, message.Message));
        Engine.Run(0.5f);
        Assert.Equal("Wait", message.Message);
        message.Hide();
        Engine.Run(1f);
        Assert.Equal((false, "Wait"), (message.IsVisible, message.Message));
    }

    [Fact]
    public void ATimedAlertLocksTheInputUntilItHidesAnUntimedOneStays()
    {
        Play.ToMainMenu();
        var alert = OnScreenAlertController.Instance;
        var sounds = SoundFxManager.Instance.audioSource;
        Assert.False(alert.IsVisible);
        bool hidden = false;
        alert.Show("Failed to save settings data!", 2, () => hidden = true);
        Assert.Contains("AlertText: Failed to save settings data!", Program.Screen());
        // A press during the timed alert plays no sound, which shows the input is locked. After 2
        // s the alert's action has run and a press plays one sound.
        int count = sounds.OneShotCount;
        Play.Do("press UiDown");
        Assert.Equal(count, sounds.OneShotCount);
        Engine.Run(2f);
        Assert.Equal((true, false), (hidden, alert.IsVisible));
        Play.Do("press UiDown");
        Assert.Equal(count + 1, sounds.OneShotCount);

        // An untimed alert is still visible after 3 s, and presses are not locked, so the count
        // goes to count + 2.
        alert.Show("Untimed");
        Play.Do("wait 3", "press UiDown");
        Assert.Equal((true, count + 2), (alert.IsVisible, sounds.OneShotCount));
    }

    [Fact]
    public void DamageNumbersFloatUpAndFadeAway()
    {
        Play.ToMainMenu();
        TextThrower.Instance.Throw(new Vector3(4, 2.5f, 0), "-7", Color.red, 1f, 0.5f);
        var text = Object.FindObjectsOfType<TextMesh>().Single();
        Assert.Equal(("-7", Color.red), (text.text, text.color));
        // After 0.2 s the text has risen and is fully opaque. At 0.35 s it is partly faded, and by
        // 0.55 s the object is destroyed.
        Engine.Run(0.2f);
        Assert.True(text.transform.position.y > 2.5f);
        Assert.Equal(1f, text.color.a);
        Engine.Run(0.15f);
        Assert.InRange(text.color.a, 0.1f, 0.9f);
        Engine.Run(0.2f);
        Assert.False(text);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void FreezeStatCellAndOutlineHelpersDoTheirPart()
    {
        Play.ToMainMenu();
        var panel = new GameObject("Panel");
        panel.SetActive(false);
        panel.AddComponent<FreezeWhenEnabled>();
        Time.timeScale = 0.5f;
        panel.SetActive(true);
        // Enabling the panel stops time, and disabling it restores the 0.5 that was set before.
        Assert.Equal(0f, Time.timeScale);
        panel.SetActive(false);
        Assert.Equal(0.5f, Time.timeScale);

        var cellObject = new GameObject("Cell");
        cellObject.SetActive(false);
        var cell = cellObject.AddComponent<StatCellController>();
        (cell.upSprite, cell.downSprite) = (NewSprite(), NewSprite());
        cell.button = cellObject.AddComponent<Image>();
        cell.button.sprite = cell.downSprite;
        cell.focusFrame = new GameObject("Frame").AddComponent<Image>();
        cellObject.SetActive(true);
        // Enabling the cell replaces the down sprite with the up sprite. Pressing shows the down
        // sprite, and losing focus hides the focus frame.
        Assert.Same(cell.upSprite, cell.button.sprite);
        cell.Pressed = true;
        cell.Focused = false;
        Assert.Equal((cell.downSprite, false), (cell.button.sprite, cell.focusFrame.gameObject.activeSelf));

        var outline = new GameObject("Outline");
        outline.SetActive(false);
        var animator = outline.AddComponent<TextMeshProMaterialAnimator>();
        animator.textSample = new GameObject("Title").AddComponent<TextMeshProUGUI>();
        animator.outLineColor = Color.cyan;
        outline.SetActive(true);
        var material = animator.textSample.fontSharedMaterial;
        // One frame after it is enabled, the animator writes its outline colour into the text's
        // shared material. Once disabled, it leaves a later colour change alone.
        Engine.Frame(Program.FrameTime);
        Assert.Equal(Color.cyan, material.GetColor(ShaderUtilities.ID_OutlineColor));
        outline.SetActive(false);
        material.SetColor(ShaderUtilities.ID_OutlineColor, Color.red);
        Engine.Frame(Program.FrameTime);
        Assert.Equal(Color.red, material.GetColor(ShaderUtilities.ID_OutlineColor));
    }

    [Fact]
    public void SpriteAnimationsPlayTheirFramesAtTheirRateLoopingOrOnceBackwards()
    {
        Play.ToMainMenu();
        var sprites = new[] { NewSprite(), NewSprite(), NewSprite() };
        int ends = 0;
        var walk = new Animations { animName = "Walk", useFpsInsteadDelays = true, frameRate = 10, spritesAndDelayList = new List<AnimationProperties>() };
        foreach (var s in sprites) walk.spritesAndDelayList.Add(new AnimationProperties { sprite = s, afterDelay = 1f, myEvent = new UnityEvent() });
        walk.spritesAndDelayList[2].myEvent.AddListener(() => ends++);
        var torch = new GameObject("Torch");
        torch.SetActive(false);
        var renderer = torch.AddComponent<SpriteRenderer>();
        var animator = torch.AddComponent<SpriteAnimator>();
        animator.animList = new List<Animations> { walk };
        animator.defaultAnim = "Walk";
        torch.SetActive(true);

        // In fps mode at a frame rate of 10 the delays of 1 s are not used. At 0.05 s the first
        // frame shows, at 0.15 s the second, and at 0.35 s the animation has looped back to the
        // first after the third frame's event ran once.
        Engine.Run(0.05f);
        Assert.Same(sprites[0], renderer.sprite);
        Engine.Run(0.1f);
        Assert.Same(sprites[1], renderer.sprite);
        Engine.Run(0.2f);
        Assert.Equal((sprites[0], 1), (renderer.sprite, ends));

        animator.animSpeed = -2f;
        // At a speed of -2 the animation starts on the last frame, whose event runs again, making
        // ends 2. A second later it rests on the first frame, and the event has not run a third
        // time.
        animator.SwitchAnimationTo("Walk", false);
        Assert.Same(sprites[2], renderer.sprite);
        Engine.Run(1f);
        Assert.Equal((sprites[0], 2), (renderer.sprite, ends));
        Assert.Empty(Engine.Exceptions);
    }
}
