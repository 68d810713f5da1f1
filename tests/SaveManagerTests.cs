/*
 * Saves settings, progress, inventory and hero records, then reboots into the same save folder to
 * check what loads back. It also damages the saved files to see how backups and alerts behave.
 * After each reboot the singletons are new, so they are fetched again.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class SaveManagerTests
{
    /// <summary>
    /// Boots again on the existing `Play.SaveFolder`, so state comes only from the files. The short
    /// run lets loading finish.
    /// </summary>
    static void Restart()
    {
        Play.Boot(Play.SaveFolder);
        Engine.Run(0.2f, Program.FrameTime);
    }

    [Fact]
    public void SettingsAndGameComeBackAfterARestart()
    {
        Play.ToMainMenu();
        var gm = GameManager.Instance;
        var observer = GamePlayObserver.Instance;
        var inventory = InventoryManager.Instance;
        gm.MasterVolume = 10f; gm.SoundTrackVolume = 25f; gm.SfxVolume = 50f;
        // Flipping the current flag makes sure the value read back was saved, not a default.
        bool tutorialPlayed = !observer.IsTutorialPlayed;
        observer.IsTutorialPlayed = tutorialPlayed;
        CurrencyManager.Instance.AddCoin(123);
        LevelManager.Instance.worldList[2].isLocked = false;
        observer.TotalSoulCount = 1; observer.TotalKilledEnemyCount = 2; observer.TotalSavedLightStoneCount = 3;
        observer.TotalSpecialPowerUsageCount = 4; observer.TotalEnemyKilledUsingSpecialPowerCount = 5;
        observer.TotalPlayerDeathCount = 6; observer.TotalCollectedPeacePotCount = 7;
        var bomb = inventory.weaponList.Find(x => x.weaponType == WeaponItemType.FireBomb).Copy();
        bomb.quantity = 3;
        inventory.AddItem(bomb);
        var boost = inventory.itemList.Find(x => x.itemType == GenericItemType.SpeedBoost).Copy();
        boost.quantity = 2;
        inventory.AddItem(boost);
        SaveManager.SaveSettings();
        SaveManager.Save();

        Restart();
        gm = GameManager.Instance;
        observer = GamePlayObserver.Instance;
        Assert.Equal(10f, gm.MasterVolume, 2);
        Assert.Equal(25f, gm.SoundTrackVolume, 2);
        Assert.Equal(50f, gm.SfxVolume, 2);
        Assert.Equal(tutorialPlayed, observer.IsTutorialPlayed);
        Assert.Equal(123, CurrencyManager.Instance.Coins);
        Assert.False(LevelManager.Instance.worldList[2].isLocked);
        // Only world 2 was unlocked; world 3 stays locked, showing unlocking does not spread to
        // later worlds.
        Assert.True(LevelManager.Instance.worldList[3].isLocked);
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7 }, new[] { observer.TotalSoulCount, observer.TotalKilledEnemyCount,
            observer.TotalSavedLightStoneCount, observer.TotalSpecialPowerUsageCount,
            observer.TotalEnemyKilledUsingSpecialPowerCount, observer.TotalPlayerDeathCount, observer.TotalCollectedPeacePotCount });
        var slots = InventoryManager.Instance.InventorySlots;
        var weapon = Assert.IsType<WeaponInventoryItem>(slots[0].InventoryItem);
        // The element is not set by the test; it comes back with the fire bomb.
        Assert.Equal((WeaponItemType.FireBomb, Element.Fire, 3), (weapon.weaponType, weapon.weaponElement, weapon.Quantity));
        var item = Assert.IsType<GenericInventoryItem>(slots[1].InventoryItem);
        Assert.Equal((GenericItemType.SpeedBoost, 2), (item.itemType, item.Quantity));
        Assert.Null(slots[2].InventoryItem);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AHeroSavedWithSaveCharacterSurvivesALaterSaveThatEmptiesASlot()
    {
        Play.ToMainMenu();
        var sword = InventoryManager.Instance.weaponList[0].Copy();
        var slot = InventoryManager.Instance.AddItem(sword);
        SaveManager.Save();
        // The hero record is written between two saves. The later save, which empties slot 0, must
        // not drop it.
        SaveManager.SaveCharacter(new HeroSaveDataInfo(PlayableCharacter.Wizard) { IsLocked = false, Level = 3, Damage = 9 });
        slot.InventoryItem = null;
        SaveManager.Save();

        Restart();
        Assert.Null(InventoryManager.Instance.InventorySlots[0].InventoryItem);
        var heroes = new List<HeroSaveDataInfo>();
        // `LoadCharacters` fills the list in the order of the heroes asked for. The Ranger was
        // never saved and loads as locked.
        SaveManager.LoadCharacters(new[] { PlayableCharacter.Wizard, PlayableCharacter.Ranger }, heroes);
        Assert.Equal((false, 3, 9), (heroes[0].IsLocked, heroes[0].Level, heroes[0].Damage));
        Assert.True(heroes[1].IsLocked);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ACorruptedFileIsRestoredFromItsBackupWithAnAlert()
    {
        Play.ToMainMenu();
        GameManager.Instance.MasterVolume = 10f;
        CurrencyManager.Instance.AddCoin(42);
        // Settings and data are each saved twice before the files are damaged. The restores below
        // read these values back from the backup files.
        for (int i = 0; i < 2; i++) { SaveManager.SaveSettings(); SaveManager.Save(); }

        File.WriteAllText(Path.Combine(Play.SaveFolder, "Settings.dat"), "corrupted");
        Restart();
        Assert.Equal(10f, GameManager.Instance.MasterVolume, 2);
        Assert.Equal("Settings data was corrupted!\n\nBackedup save data has been restored.", OnScreenAlertController.Instance.Message);
        Assert.True(OnScreenAlertController.Instance.IsVisible);

        File.WriteAllText(Path.Combine(Play.SaveFolder, "SaveData.dat"), "corrupted");
        Restart();
        Assert.Equal(42, CurrencyManager.Instance.Coins);
        Assert.Equal("Backed up save data has been restored.", OnScreenAlertController.Instance.Message);
        bool? loaded = null;
        File.WriteAllText(Path.Combine(Play.SaveFolder, "SaveData.dat"), "corrupted");
        // Once the backup has been restored, loading a corrupted data file again still calls the
        // success callback.
        SaveManager.Load(() => loaded = true, () => loaded = false);
        Assert.True(loaded);

        File.WriteAllText(Path.Combine(Play.SaveFolder, "SaveData.dat"), "corrupted");
        // With no backup, the coins fall back to 0 and `Load` calls the failure callback.
        File.Delete(Path.Combine(Play.SaveFolder, "SaveData.bkp"));
        Restart();
        Assert.Equal(0, CurrencyManager.Instance.Coins);
        Assert.Equal("Save data couldn't be restored.", OnScreenAlertController.Instance.Message);
        SaveManager.Load(() => loaded = true, () => loaded = false);
        Assert.False(loaded);
        Assert.Empty(Engine.Exceptions);
    }
}
