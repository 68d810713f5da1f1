/*
 * Builds the score panel with its victim cell prefab, and the end-game panel with its frames and
 * credits. Label is the small helper both use for a TextMeshPro text with fixed wording.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameBuilder
{
    /// <summary>The score panel: the row of victim cells, the soul and coin counters, the unlocked hero and its three buttons.</summary>
    static GameObject ScorePanel(Transform parent)
    {
        var panel = Obj("ScorePanel", parent, false);
        var t = panel.transform;
        Filled<ScorePanelController>(panel, s =>
        {
            s.victimLayout = Obj("Victims", t);
            s.victimInfoCellPrefab = VictimInfoCellPrefab();
            s.ribbonTitleText = Add<TextMeshProUGUI>("Ribbon", t);
            s.collectedSoulsTitleText = Label("SoulsTitle", t, "SOULS");
            s.collectedSoulsText = Add<TextMeshProUGUI>("Souls", t);
            s.collectedCoinsTitleText = Label("CoinsTitle", t, "COINS");
            s.collectedCoinsText = Add<TextMeshProUGUI>("Coins", t);
            // The unlock group gets Obj's third argument false, and its title, hero name and
            // portrait are created as its children.
            s.characterUnlockedTextContainer = Obj("Unlocked", t, false);
            Label("UnlockedTitle", s.characterUnlockedTextContainer.transform, "NEW HERO UNLOCKED!");
            s.unlockedCharacterNameText = Add<TextMeshProUGUI>("UnlockedHero", s.characterUnlockedTextContainer.transform);
            s.characterPortrait = Add<Image>("UnlockedPortrait", s.characterUnlockedTextContainer.transform);
            // Ribbon colours: white for a cleared level, red for a cleared world.
            s.ribbonLevelClearedColor = Color.white;
            s.ribbonWorldClearedColor = Color.red;
            s.counterTextColor = Color.white;
            // The three buttons call the ScorePanelController's own handlers.
            s.earnCoinsButton = Button("EarnCoins", t, s.OnEarnCoinsButtonPressed, "EARN COINS");
            s.marketButton = Button("ScoreMarket", t, s.OnMarketButtonPressed, "MARKET");
            s.continueButton = Button("Continue", t, s.OnContinueButtonPressed, "CONTINUE");
        });
        return panel;
    }

    /// <summary>A victim's cell: its picture and count; its intro clip ends in OnAnimationFinished.</summary>
    static GameObject VictimInfoCellPrefab()
    {
        var p = Prefab("VictimInfoCell");
        // The clip's name is empty; it lasts 0.3 and calls OnAnimationFinished.
        p.AddComponent<Animator>().AddClip("", 0.3f, "OnAnimationFinished");
        var cell = p.AddComponent<VictimInfoCellController>();
        cell.victimImage = Add<Image>("Victim", p.transform);
        cell.scoreText = Add<TextMeshProUGUI>("Deaths", p.transform);
        return p;
    }

    static TextMeshProUGUI Label(string name, Transform parent, string text)
    {
        var label = Add<TextMeshProUGUI>(name, parent);
        label.text = text;
        return label;
    }

    /// <summary>The end of the game: the novel's frames under child 0, the credits (hidden until they roll) and the skip button.</summary>
    static void EndGamePanel(Transform canvas)
    {
        var panel = Obj("EndGame", canvas);
        var novel = Obj("Novel", panel.transform);
        // Three frames, Frame1 to Frame3, all using the blank sprite.
        for (int i = 1; i <= 3; i++) Add<Image>("Frame" + i, novel.transform).sprite = blankSprite;
        var credits = Obj("Credits", panel.transform, false);
        Filled<EndGameController>(panel, e =>
        {
            // A hard cast, which throws if the canvas has no RectTransform.
            e.rootCanvasRectTransform = (RectTransform)canvas;
            // The credits text is a child of the Credits object and is sized 400 by 600.
            e.creditsText = Label("CreditsText", credits.transform, "A GAME BY ... / THANKS FOR PLAYING");
            e.creditsText.rectTransform.sizeDelta = new Vector2(400, 600);
            e.skipButton = Button("Skip", panel.transform, e.OnSkipTapped, "SKIP");
            // Skip starts hidden.
            e.skipButton.gameObject.SetActive(false);
        });
    }
}
