/*
 * Builds the audio managers, the rain effect and the canvas overlays. Each one is a named
 * GameObject under the given parent, with its controller added through Filled and its fields set
 * in the lambda. SoundManagers gives the effects manager an AudioSource and numbered clip arrays,
 * and gives the soundtrack manager an object holding two looping sources. SceneEffects keeps the
 * rain idle on awake and hands it a splash prefab built by SplashPrefab. Overlays starts several
 * visuals disabled until something enables them.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameBuilder
{
    /// <summary>The sound managers: one source for the effects, and the two music sources that the music cross-fades between.</summary>
    static void SoundManagers(Transform managers)
    {
        var fx = Obj("SoundFxManager", managers);
        Filled<SoundFxManager>(fx, s =>
        {
            s.audioSource = fx.AddComponent<AudioSource>();
            s.audioClips = new AudioClips { playerAttacks = Clips("PlayerAttack", 3), breakableBreaks = Clips("BreakableBreak", 3) };
        });
        var music = Obj("SoundTrackSources", managers);
        // Both looping sources sit on the one object that the soundtrack manager receives as its
        // container, so they are reached through that object rather than passed one by one.
        music.AddComponent<AudioSource>().loop = true;
        music.AddComponent<AudioSource>().loop = true;
        Filled<SoundTrackManager>(Obj("SoundTrackManager", managers), s =>
        {
            s.audioSourceContainer = music;
            s.gameOverClip = new AudioClip("GameOverTheme", 5f);
        });
    }

    /// <summary>
    /// Names the clips with a 1-based suffix: Clips("PlayerAttack", 3) gives PlayerAttack1,
    /// PlayerAttack2 and PlayerAttack3, and a count of zero gives an empty array.
    /// </summary>
    static AudioClip[] Clips(string name, int count)
    {
        var clips = new AudioClip[count];
        for (int i = 0; i < count; i++) clips[i] = new AudioClip(name + (i + 1));
        return clips;
    }

    /// <summary>The rain that SceneEffectManager starts; it splashes where it hits.</summary>
    static void SceneEffects(Transform managers)
    {
        var manager = Obj("SceneEffectManager", managers);
        var rain = Add<ParticleSystem>("RainEffect", manager.transform);
        // MainModule is a struct whose setters write through to the particle system, so changing
        // this local copy configures the rain itself.
        var main = rain.main;
        // Off on awake, so the rain does not start by itself when the scene loads.
        main.playOnAwake = false;
        main.startLifetime = 1f;
        var emission = rain.emission;
        // Two constants give a rate picked at random between 30 and 150 particles per second.
        emission.rateOverTime = new ParticleSystem.MinMaxCurve(30f, 150f);
        Filled<CloudRainEffectController>(rain.gameObject, c => c.rainSplashEffectPrefab = SplashPrefab());
        Filled<SceneEffectManager>(manager, s => s.rainEffect = rain);
    }

    static GameObject SplashPrefab()
    {
        var p = Prefab("RainSplashEffect");
        var main = p.AddComponent<ParticleSystem>().main;
        // Each splash runs once for 0.3 s, and its particles live no longer than that run.
        main.loop = false;
        main.duration = 0.3f;
        main.startLifetime = 0.3f;
        p.AddComponent<RainSplashEffectController>();
        return p;
    }

    /// <summary>What shows over the panels: alerts, messages, the fades, the save icon, the game over text, the thunder flash, the damage numbers and the FPS.</summary>
    static void Overlays(Transform canvas)
    {
        var alert = Obj("OnScreenAlert", canvas);
        // The alert's image and its text start disabled, so nothing of the alert is drawn until
        // they are enabled.
        alert.AddComponent<Image>().enabled = false;
        Add<Text>("AlertText", alert.transform).enabled = false;
        Filled<OnScreenAlertController>(alert);
        var message = Obj("OnScreenMessage", canvas);
        message.AddComponent<TextMeshProUGUI>().enabled = false;
        Filled<OnScreenMessageController>(message, m => m.disablerImage = Add<Image>("Disabler", message.transform, false));
        var fade = Obj("FadeScreen", canvas);
        Add<Image>("FadeImage", fade.transform, false);
        Filled<FadeScreenEffectController>(fade);
        var background = Obj("FadeBackground", canvas);
        background.AddComponent<Image>().enabled = false;
        Filled<FadeBackgroundEffectController>(background);
        var save = Obj("SaveIndicator", canvas);
        save.AddComponent<Image>();
        Filled<SaveIndicatorController>(save);
        var gameOver = Obj("GameOverText", canvas);
        var gameOverText = Add<TextMeshProUGUI>("GameOver", gameOver.transform);
        gameOverText.text = "GAME OVER";
        // The controller gets the child that holds the text, not the overlay object itself.
        Filled<GameOverTextController>(gameOver, g => g.content = gameOverText.gameObject);
        var thunder = Obj("ThunderEffect", canvas);
        thunder.AddComponent<RawImage>();
        Filled<ThunderEffectController>(thunder);
        Filled<TextThrower>(Obj("TextThrower", canvas), t =>
        {
            t.throwableText = Prefab("ThrowableText");
            t.throwableText.AddComponent<TextMesh>();
            t.throwableText.AddComponent<Rigidbody2D>();
            t.startVelocityBetween1 = new Vector2(-1f, 3f);
            t.startVelocityBetween2 = new Vector2(1f, 5f);
        });
        Filled<FpsDisplayController>(Obj("FpsDisplay", canvas));
    }
}
