/*
 * Persists settings and game progress as tagged Easy Save 2 files under
 * Application.persistentDataPath, with settings in one file and both world progress and character
 * stats in a single shared game file. Every save first copies the current file to a backup and
 * then writes the main file. Every load copies tag values into the GameManager, GamePlayObserver,
 * LevelManager, CurrencyManager and InventoryManager singletons, and a missing tag keeps the value
 * already in memory. When a load throws, the public wrapper copies the backup over the main file,
 * retries once, shows an alert and calls succeedAction or failedAction. Those singletons must
 * exist before any load or save runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Used for saving and loading game data.
/// </summary>
public static class SaveManager
{
    private const string SETTINGS_FILE_NAME = "Settings.dat";
    private const string SETTINGS_BACKUP_FILE_NAME = "Settings.bkp";

    private const string SAVE_FILE_NAME = "SaveData.dat";
    private const string SAVE_BACKUP_FILE_NAME = "SaveData.bkp";

    private const string SETTINGS_SAVE_TAG = "Settings";
    
    private const string VERSION_TAG = "Version";
    private const string MASTER_VOLUME_TAG = "Settings_MasterVolume";
    private const string SOUND_TRACK_VOLUME_TAG = "Settings_SoundTrackVolume";
    private const string SOUNDFX_VOLUME_TAG = "Settings_SoundFxVolume";
    private const string TUTORIAL_PLAYED_TAG = "Settings_TutorialPlayed";
    private const string OBSERVED_VALUE_TAG = "Observed_Value";
    private const string TOTAL_SOUL_COUNT_TAG = OBSERVED_VALUE_TAG + "_TotalSoulCount";
    private const string TOTAL_KILLED_ENEMY_COUNT_TAG = OBSERVED_VALUE_TAG + "_TotalKilledEnemyCount";
    private const string TOTAL_SAVED_LIGHT_STONE_COUNT_TAG = OBSERVED_VALUE_TAG + "_TotalSavedLightStoneCount";
    private const string TOTAL_SPECIAL_POWER_USAGE_COUNT_TAG = OBSERVED_VALUE_TAG + "_TotalSpecialPowerUsageCount";
    private const string TOTAL_ENEMY_KILLED_USING_SPECIAL_POWER_TAG = OBSERVED_VALUE_TAG + "_TotalEnemyKilledUsingSpecialPower";
    private const string TOTAL_PLAYER_DEATH_COUNT_TAG = OBSERVED_VALUE_TAG + "_TotalPlayerDeathCount";
    private const string TOTAL_COLLECTED_PEACE_POT_COUNT_TAG = OBSERVED_VALUE_TAG + "_CollectedPeacePotCount";

    private const string COLLECTED_COINS_COUNT_TAG = "CollectedCoinCount";
    private const string INVENTORY_SLOT_TAG = "Inventory_Slot";
    private const string INVENTORY_SLOT_MAIN_TYPE_EXT = "MainType";
    private const string INVENTORY_SLOT_WEAPON_TYPE_EXT = "WeaponType";
    private const string INVENTORY_SLOT_WEAPON_ELEMENT_EXT = "WeaponElement";
    private const string INVENTORY_SLOT_ITEM_TYPE_EXT = "ItemType";
    private const string INVENTORY_SLOT_ITEM_QUANTITY_EXT = "Quantity";
    private const string WORLD_LOCKED_TAG = "WorldLocked";
    private const string CHARACTER_TAG = "Character";

    /// <summary>
    /// Checks only the main game save file; the settings file and the backups are not considered.
    /// </summary>
    public static bool IsSaveDataExist
    {
        get
        {
            return ES2.Exists(GetSavePath());
        }
    }

    #region Load / Save Settings

    /// <summary>
    /// A missing settings file returns NoData, which matches neither branch, so neither callback
    /// runs and the current values stay in place. Only a Failed read triggers the restore-and-retry
    /// path. If the restore finds no backup (NoData) or fails, failedAction runs.
    /// </summary>
    public static void LoadSettings(Action succeedAction = null, Action failedAction = null)
    {
        FileOperationResult result = LoadSettingsInternal();

        if (result == FileOperationResult.Succeed)
        {
            if (succeedAction != null) succeedAction();
        }
        else if (result == FileOperationResult.Failed)
        {
            Logger.LogError("LoadSettings", "NoData!");

            // This overwrites Settings.dat with Settings.bkp. It returns NoData when no backup
            // exists.
            result = RestoreBackedUpSettingsSaveData();

            if (result == FileOperationResult.Succeed)
            {
                // The retry reads the restored file. A second failure is not retried again.
                result = LoadSettingsInternal();

                if (result == FileOperationResult.Succeed)
                {
                    OnScreenAlertController.Instance.Show("Settings data was corrupted!\n\nBackedup save data has been restored.", 2);
                    if (succeedAction != null) succeedAction();
                }
                else
                {
                    OnScreenAlertController.Instance.Show("Settings data was corrupted!\n\nBackedup settings data couldn't been restored.", 2);
                    if (failedAction != null) failedAction();
                }
            }
            else
            {
                OnScreenAlertController.Instance.Show("Settings data was corrupted!\n\nBackedup settings data couldn't been restored.", 2);
                if (failedAction != null) failedAction();
            }
        }
    }

    /// <summary>
    /// Returns NoData when the file is absent, Succeed after all reads, and Failed when anything
    /// inside the try throws. The Version tag is written by SaveSettings but not read here.
    /// </summary>
    private static FileOperationResult LoadSettingsInternal()
    {
        try
        {
            string path = GetSettingsSavePath();

            // The existence check sits inside the try, so an exception from it is reported as
            // Failed rather than thrown.
            if (!ES2.Exists(path))
                return FileOperationResult.NoData;

            using (ES2Reader reader = ES2Reader.Create(GetSettingsSavePath()))
            {
                // Each value falls back to what is in memory. For example, an older file without
                // MASTER_VOLUME_TAG leaves MasterVolume unchanged while the other tags still load.
                GameManager.Instance.MasterVolume = reader.TryToRead(GameManager.Instance.MasterVolume, MASTER_VOLUME_TAG);
                GameManager.Instance.SoundTrackVolume = reader.TryToRead(GameManager.Instance.SoundTrackVolume, SOUND_TRACK_VOLUME_TAG);
                GameManager.Instance.SfxVolume = reader.TryToRead(GameManager.Instance.SfxVolume, SOUNDFX_VOLUME_TAG);
                GamePlayObserver.Instance.IsTutorialPlayed = reader.TryToRead(GamePlayObserver.Instance.IsTutorialPlayed, TUTORIAL_PLAYED_TAG);
            }

            return FileOperationResult.Succeed;
        }
        catch (Exception e)
        {
            Logger.LogError("LoadSettingsInternal", "Unable to load settings data! --> " + e);
        }

        return FileOperationResult.Failed;
    }

    /// <summary>
    /// Returns true after the file is written. Returns false after logging and showing an alert.
    /// The bool from BackupSaveData is ignored, so a failed backup does not stop the write.
    /// </summary>
    public static bool SaveSettings()
    {
        try
        {
            SaveIndicatorController.Instance.Show();

            string path = GetSettingsSavePath();
            string backupPath = GetSettingsBackupPath();

            // The backup must be taken before ES2Writer opens the path. That way the .bkp holds
            // the last file that was written successfully, which is what the restore path copies
            // back.
            BackupSaveData(path, backupPath, "settings");

            using (ES2Writer writer = ES2Writer.Create(path))
            {
                writer.Write(GameManager.Instance.Version.ToString(), VERSION_TAG);
                writer.Write(GameManager.Instance.MasterVolume, MASTER_VOLUME_TAG);
                writer.Write(GameManager.Instance.SoundTrackVolume, SOUND_TRACK_VOLUME_TAG);
                writer.Write(GameManager.Instance.SfxVolume, SOUNDFX_VOLUME_TAG);
                writer.Write(GamePlayObserver.Instance.IsTutorialPlayed, TUTORIAL_PLAYED_TAG);
                writer.Save();
            }

            return true;
        }
        catch (Exception e)
        {
            Logger.LogError("SaveSettings", "Unable to save settings data! --> " + e);
            OnScreenAlertController.Instance.Show("Failed to save settings data!", 2);
        }

        return false;
    }

    #endregion

    #region Load / Save Game

    /// <summary>
    /// When no save file exists, Save() creates one from the current in-memory state and
    /// succeedAction runs. A Failed read goes through the restore-and-retry path instead.
    /// </summary>
    public static void Load(Action succeedAction = null, Action failedAction = null)
    {
        FileOperationResult result = LoadInternal();
        if (result == FileOperationResult.Succeed || result == FileOperationResult.NoData)
        {
            if (result == FileOperationResult.NoData) 
                Save();

            if (succeedAction != null) succeedAction();
        }
        else if (result == FileOperationResult.Failed)
        {
            Logger.LogError("Load", "NoData!");

            result = RestoreBackedUpGameSaveData();

            if (result == FileOperationResult.Succeed)
            {
                result = LoadInternal();
                if (result == FileOperationResult.Succeed)
                {
                    OnScreenAlertController.Instance.Show("Backed up save data has been restored.", 2);
                    if (succeedAction != null) succeedAction();
                }
                else
                {
                    OnScreenAlertController.Instance.Show("Save data couldn't be restored.", 2);
                    if (failedAction != null) failedAction();
                }
            }
            else
            {
                OnScreenAlertController.Instance.Show("Save data couldn't be restored.", 2);
                if (failedAction != null) failedAction();
            }
        }
    }

    /// <summary>
    /// Unlike LoadSettingsInternal, the existence check comes before the try. Any exception while
    /// reading or rebuilding the inventory returns Failed, which makes Load restore the backup.
    /// </summary>
    private static FileOperationResult LoadInternal()
    {
        string path = GetSavePath();

        if (!ES2.Exists(path))
            return FileOperationResult.NoData;

        try
        {
            using (ES2Reader reader = ES2Reader.Create(path))
            {
                // Index 0 is skipped, as it is in Save, so the first world's lock state always
                // comes from LevelManager. Tags run WorldLocked_1, WorldLocked_2 and so on.
                for (int i = 1; i < LevelManager.Instance.worldList.Count; i++)
                {
                    WorldInformation worldInformation = LevelManager.Instance.worldList[i];
                    worldInformation.isLocked = reader.TryToRead(worldInformation.isLocked, WORLD_LOCKED_TAG + "_" + i);
                }

                GamePlayObserver.Instance.TotalSoulCount = reader.TryToRead(GamePlayObserver.Instance.TotalSoulCount, TOTAL_SOUL_COUNT_TAG);
                GamePlayObserver.Instance.TotalKilledEnemyCount = reader.TryToRead(GamePlayObserver.Instance.TotalKilledEnemyCount, TOTAL_KILLED_ENEMY_COUNT_TAG);
                GamePlayObserver.Instance.TotalSavedLightStoneCount = reader.TryToRead(GamePlayObserver.Instance.TotalSavedLightStoneCount, TOTAL_SAVED_LIGHT_STONE_COUNT_TAG);
                GamePlayObserver.Instance.TotalSpecialPowerUsageCount = reader.TryToRead(GamePlayObserver.Instance.TotalSpecialPowerUsageCount, TOTAL_SPECIAL_POWER_USAGE_COUNT_TAG);
                GamePlayObserver.Instance.TotalEnemyKilledUsingSpecialPowerCount = reader.TryToRead(GamePlayObserver.Instance.TotalEnemyKilledUsingSpecialPowerCount, TOTAL_ENEMY_KILLED_USING_SPECIAL_POWER_TAG);
                GamePlayObserver.Instance.TotalPlayerDeathCount = reader.TryToRead(GamePlayObserver.Instance.TotalPlayerDeathCount, TOTAL_PLAYER_DEATH_COUNT_TAG);
                GamePlayObserver.Instance.TotalCollectedPeacePotCount = reader.TryToRead(GamePlayObserver.Instance.TotalCollectedPeacePotCount, TOTAL_COLLECTED_PEACE_POT_COUNT_TAG);
                
                // The fallback is the current coin count, so when the tag is missing the same
                // amount is passed back through SetCoinFromSaveData.
                CurrencyManager.Instance.SetCoinFromSaveData(TryToRead(reader, CurrencyManager.Instance.Coins, COLLECTED_COINS_COUNT_TAG));

                // Tags for slot 2 are, for example, "Inventory_Slot_2_MainType" and
                // "Inventory_Slot_2_Quantity". A slot with no MainType tag is left as it is in
                // memory, not cleared.
                for (int i = 0; i < InventoryManager.Instance.InventorySlots.Count; i++)
                {
                    string slotTag = string.Format("{0}_{1}", INVENTORY_SLOT_TAG, i);
                    string mainTypeTag = string.Format("{0}_{1}", slotTag, INVENTORY_SLOT_MAIN_TYPE_EXT);

                    if (reader.TagExists(mainTypeTag))
                    {
                        // Save wrote the enum as a byte, so the cast here only gives the right
                        // member while the enum order stays the same.
                        InventoryItemType mainItemType = (InventoryItemType)reader.Read<byte>(mainTypeTag);
                        InventoryItem inventoryItem = null;

                        // We don't need to read below properties from File if item count is 0
                        string itemQuantityTag = string.Format("{0}_{1}", slotTag, INVENTORY_SLOT_ITEM_QUANTITY_EXT);
                        // Quantity is read before any type tag. A value of 0 or less skips the
                        // type tags and leaves the slot's current item untouched.
                        int itemQuantity = reader.Read<int>(itemQuantityTag);

                        if (itemQuantity > 0)
                        {
                            switch (mainItemType)
                            {
                                case InventoryItemType.Weapon:
                                    {
                                        //	It is possible that what we saved to the file could be changed after deployment.
                                        // For that purpose we are not taking that information from file directly, 
                                        // instead we are replacing it with our properties in InventoryManager.
                                        WeaponItemType weaponType = 0;
                                        string weaponTypeTag = string.Format("{0}_{1}", slotTag, INVENTORY_SLOT_WEAPON_TYPE_EXT);
                                        weaponType = (WeaponItemType)reader.Read<byte>(weaponTypeTag);

                                        Element weaponElement = 0;
                                        string weaponElementTag = string.Format("{0}_{1}", slotTag, INVENTORY_SLOT_WEAPON_ELEMENT_EXT);
                                        weaponElement = (Element)reader.Read<byte>(weaponElementTag);

                                        // The lookup key is the pair of type and element. For
                                        // example, an Axe with Fire and an Axe with Ice are
                                        // matched to different weaponList entries.
                                        inventoryItem = InventoryManager.Instance.weaponList.Find(x =>
                                                x.weaponType == weaponType
                                                && x.weaponElement == weaponElement)
                                                .Copy();
                                        break;
                                    }
                                case InventoryItemType.Generic:
                                    {
                                        //	It is possible that what we saved to the file could be changed after deployment.
                                        // For that purpose we are not taking that information from file directly.
                                        // Instead we are replacing it with our properties in InventoryManager.
                                        GenericItemType itemType = 0;
                                        string itemTypeTag = string.Format("{0}_{1}", slotTag, INVENTORY_SLOT_ITEM_TYPE_EXT);
                                        itemType = (GenericItemType)reader.Read<byte>(itemTypeTag);

                                        // Only the item type is used as the key. A generic item
                                        // has no element tag.
                                        inventoryItem = InventoryManager.Instance.itemList.Find(x => x.itemType == itemType).Copy();
                                        break;
                                    }
                            }
                            // If the stored MainType byte is neither Weapon nor Generic, no case
                            // runs and inventoryItem is still null here. Setting Quantity then
                            // throws, and the load returns Failed.
                            inventoryItem.Quantity = itemQuantity;

                            InventoryManager.Instance.InventorySlots[i].InventoryItem = inventoryItem;
                        }
                    }
                }
            }

            // This is reached only after the reader is disposed and every slot has been processed.
            return FileOperationResult.Succeed;
        }
        catch (Exception e)
        {
            Logger.LogError("LoadInternal", "Loading data failed --> " + e);
        }

        return FileOperationResult.Failed;
    }

    ///	<summary>
    /// Save most important things that needs to be kept.
    /// 
    /// This method will save important things such a object states to file system.
    /// For instance we don't need to keep statue of coins or bushes.
    ///	</summary>
    public static void Save()
    {
        // Nothing is returned, so callers such as Load cannot tell whether the write succeeded; a
        // failure shows only an on-screen message and a log entry.
        try
        {
            SaveIndicatorController.Instance.Show();

            string path = GetSavePath();
            string backupPath = GetSaveBackupPath();

            // The backup must come before the writer opens the file, for the same reason as in
            // SaveSettings.
            BackupSaveData(path, backupPath, "game");

            using (ES2Writer writer = ES2Writer.Create(path))
            {
                writer.Write(GameManager.Instance.Version.ToString(), VERSION_TAG);

                // This starts at 1 to match the tags LoadInternal reads.
                for (int i = 1; i < LevelManager.Instance.worldList.Count; i++)
                {
                    WorldInformation worldInformation = LevelManager.Instance.worldList[i];
                    writer.Write(worldInformation.isLocked, WORLD_LOCKED_TAG + "_" + i);
                }

                writer.Write(GamePlayObserver.Instance.TotalSoulCount, TOTAL_SOUL_COUNT_TAG);
                writer.Write(GamePlayObserver.Instance.TotalKilledEnemyCount, TOTAL_KILLED_ENEMY_COUNT_TAG);
                writer.Write(GamePlayObserver.Instance.TotalSavedLightStoneCount, TOTAL_SAVED_LIGHT_STONE_COUNT_TAG);
                writer.Write(GamePlayObserver.Instance.TotalSpecialPowerUsageCount, TOTAL_SPECIAL_POWER_USAGE_COUNT_TAG);
                writer.Write(GamePlayObserver.Instance.TotalEnemyKilledUsingSpecialPowerCount, TOTAL_ENEMY_KILLED_USING_SPECIAL_POWER_TAG);
                writer.Write(GamePlayObserver.Instance.TotalPlayerDeathCount, TOTAL_PLAYER_DEATH_COUNT_TAG);
                writer.Write(GamePlayObserver.Instance.TotalCollectedPeacePotCount, TOTAL_COLLECTED_PEACE_POT_COUNT_TAG);
                
                // This pairs with SetCoinFromSaveData in LoadInternal.
                writer.Write(CurrencyManager.Instance.GetCoinsForSaveData(), COLLECTED_COINS_COUNT_TAG);

                for (int i = 0; i < InventoryManager.Instance.InventorySlots.Count; i++)
                {
                    InventorySlot slot = InventoryManager.Instance.InventorySlots[i];
                    string slotTag = string.Format("{0}_{1}", INVENTORY_SLOT_TAG, i);
                    string mainTypeTag = string.Format("{0}_{1}", slotTag, INVENTORY_SLOT_MAIN_TYPE_EXT);

                    // Deleting the MainType tag is what makes LoadInternal skip an empty slot. Any
                    // old type or quantity tags for the slot may stay, but they are never read
                    // without MainType.
                    if (slot.InventoryItem == null)
                    {
                        writer.Delete(mainTypeTag);
                        continue;
                    }

                    // MainType is written first because LoadInternal uses it to decide which type
                    // tags to read back.
                    writer.Write((byte)slot.InventoryItem.mainItemType, mainTypeTag);

                    switch (slot.InventoryItem.mainItemType)
                    {
                        case InventoryItemType.Weapon:
                            // The cast assumes an item marked Weapon is a WeaponInventoryItem. A
                            // mismatch throws and ends in the catch without writing the file.
                            WeaponInventoryItem weaponItem = (WeaponInventoryItem)slot.InventoryItem;
                            string weaponTypeTag = string.Format("{0}_{1}", slotTag, INVENTORY_SLOT_WEAPON_TYPE_EXT);
                            string weaponElementTag = string.Format("{0}_{1}", slotTag, INVENTORY_SLOT_WEAPON_ELEMENT_EXT);

                            writer.Write((byte)weaponItem.weaponType, weaponTypeTag);
                            writer.Write((byte)weaponItem.weaponElement, weaponElementTag);
                            break;
                        case InventoryItemType.Generic:
                            GenericInventoryItem genericItem = (GenericInventoryItem)slot.InventoryItem;
                            string itemTypeTag = string.Format("{0}_{1}", slotTag, INVENTORY_SLOT_ITEM_TYPE_EXT);
                            writer.Write((byte)genericItem.itemType, itemTypeTag);
                            break;
                    }

                    // Quantity is written for both kinds after the switch. LoadInternal reads it
                    // before the switch to decide whether to restore the slot.
                    string itemQuantityTag = string.Format("{0}_{1}", slotTag, INVENTORY_SLOT_ITEM_QUANTITY_EXT);
                    writer.Write(slot.InventoryItem.Quantity, itemQuantityTag);
                }

                // The tags only go to disk here; an exception before this line leaves the previous
                // file and the fresh backup in place.
                writer.Save();
            }
        }
        catch (Exception ex)
        {
            OnScreenMessageController.Instance.Show("Unable to save data!", 2f, false);
            Logger.LogError("Save", "Unable to save data --> " + ex);
        }
    }

    #endregion

    #region Load / Save Characters

    /// <summary>
    /// Results are appended to heroSaveDataInfoList; the list is cleared before the retry, so a
    /// partial first read leaves no duplicate entries.
    /// </summary>
    public static void LoadCharacters(PlayableCharacter[] playableCharacters, List<HeroSaveDataInfo> heroSaveDataInfoList, Action succeedAction = null, Action failedAction = null)
    {
        // A missing save file returns NoData, so neither callback runs and the list stays as
        // passed in.
        FileOperationResult result = LoadCharactersInternal(playableCharacters, heroSaveDataInfoList);

        if (result == FileOperationResult.Succeed)
        {
            if (succeedAction != null) succeedAction();
        }
        else if (result == FileOperationResult.Failed)
        {
            Logger.LogError("LoadCharacter", "NoData!");

            // This restores the whole game file, not just the character tags. World locks,
            // counters, coins and inventory in SaveData.dat also roll back to the backup, although
            // only characters are reloaded here.
            result = RestoreBackedUpGameSaveData();

            if (result == FileOperationResult.Succeed)
            {
                heroSaveDataInfoList.Clear();
                result = LoadCharactersInternal(playableCharacters, heroSaveDataInfoList);

                if (result == FileOperationResult.Succeed)
                {
                    OnScreenAlertController.Instance.Show("Character data was corrupted!\n\nBackedup save data has been restored.", 2);
                    if (succeedAction != null) succeedAction();
                }
                else
                {
                    OnScreenAlertController.Instance.Show("Character data was corrupted!\n\nBackedup save data couldn't been restored.", 2);
                    if (failedAction != null) failedAction();
                }
            }
            else
            {
                OnScreenAlertController.Instance.Show("Character data was corrupted!\n\nBackedup save data couldn't been restored.", 2);
                if (failedAction != null) failedAction();
            }
        }
    }

    /// <summary>
    /// Adds one entry per element of playableCharacters, so a duplicate in the array gives a
    /// duplicate entry. The tag prefix is "Character_{n}_Info_", so Ranger (1) reads, for example,
    /// "Character_1_Info_Level".
    /// </summary>
    private static FileOperationResult LoadCharactersInternal(PlayableCharacter[] playableCharacters, List<HeroSaveDataInfo> heroSaveDataInfoList)
    {
        try
        {
            string path = GetSavePath();

            if (!ES2.Exists(path))
                return FileOperationResult.NoData;

            using (ES2Reader reader = ES2Reader.Create(path))
            {
                foreach (PlayableCharacter playableCharacter in playableCharacters)
                {
                    string prefix = CHARACTER_TAG + string.Format("_{0}_Info_", (int)playableCharacter);
                    string isLockedTag = prefix + "IsLocked";
                    string levelTag = prefix + "Level";
                    string damageTag = prefix + "Damage";
                    string healthTag = prefix + "Health";
                    string magicTag = prefix + "Magic";
                    string speedTag = prefix + "Speed";
                    HeroSaveDataInfo saveDataInfo = new HeroSaveDataInfo(playableCharacter);

                    // Knight never reads its lock tag, so its lock state is whatever
                    // HeroSaveDataInfo's constructor sets.
                    if (playableCharacter != PlayableCharacter.Knight)
                        saveDataInfo.IsLocked = reader.TryToRead(saveDataInfo.IsLocked, isLockedTag);

                    // A locked character keeps the constructor's default stats even if stat tags
                    // exist.
                    if (!saveDataInfo.IsLocked)
                    {
                        // Stats load all-or-nothing. If any one of the five tags is missing, all
                        // five keep their constructor defaults instead of mixing saved and default
                        // values.
                        if (reader.TagExists(levelTag) &&
                            reader.TagExists(damageTag) &&
                            reader.TagExists(healthTag) &&
                            reader.TagExists(magicTag) &&
                            reader.TagExists(speedTag))
                        {

                            saveDataInfo.Level = reader.Read<int>(levelTag);
                            saveDataInfo.Damage = reader.Read<int>(damageTag);
                            saveDataInfo.Health = reader.Read<int>(healthTag);
                            saveDataInfo.Magic = reader.Read<int>(magicTag);
                            saveDataInfo.Speed = reader.Read<int>(speedTag);
                        }
                    }

                    heroSaveDataInfoList.Add(saveDataInfo);
                }

                // Returning inside the using still disposes the reader before the caller sees
                // Succeed.
                return FileOperationResult.Succeed;
            }
        }
        catch (Exception ex)
        {
            Logger.LogError("LoadCharacterInternal", "Unable to load character data! --> " + ex);
        }

        return FileOperationResult.Failed;
    }

    /// <summary>
    /// Takes the active character's level and attributes from the current PlayerController and
    /// always marks it unlocked before passing it to SaveCharacter.
    /// </summary>
    public static bool SaveCurrentCharacter()
    {
        PlayerController playerController = GameManager.Instance.PlayerInfo.PlayerController;

        HeroSaveDataInfo info = new HeroSaveDataInfo(GameManager.Instance.PlayerInfo.PlayableCharacter)
        {
            IsLocked = false,
            Level = playerController.PlayerExpInfo.Level,
            Damage = playerController.CharacterAttributes.Damage,
            Health = playerController.CharacterAttributes.Health,
            Magic = playerController.CharacterAttributes.Magic,
            Speed = playerController.CharacterAttributes.Speed
        };

        return SaveCharacter(info);
    }

    /// <summary>
    /// Writes only the six tags for one character, under the same prefix that
    /// LoadCharactersInternal reads. It backs up the game file first because character data shares
    /// that file. Returns false after logging and showing an alert when anything throws.
    /// </summary>
    public static bool SaveCharacter(HeroSaveDataInfo heroSaveDataInfo)
    {
        try
        {
            SaveIndicatorController.Instance.Show();

            string path = GetSavePath();
            string backupPath = GetSaveBackupPath();

            BackupSaveData(path, backupPath, "game");

            string prefix = CHARACTER_TAG + string.Format("_{0}_Info_", (int)heroSaveDataInfo.PlayableCharacter);

            using (ES2Writer writer = ES2Writer.Create(path))
            {
                writer.Write(heroSaveDataInfo.IsLocked, prefix + "IsLocked");
                writer.Write(heroSaveDataInfo.Level, prefix + "Level");
                writer.Write(heroSaveDataInfo.Damage, prefix + "Damage");
                writer.Write(heroSaveDataInfo.Health, prefix + "Health");
                writer.Write(heroSaveDataInfo.Magic, prefix + "Magic");
                writer.Write(heroSaveDataInfo.Speed, prefix + "Speed");
                writer.Save();
            }

            return true;
        }
        catch (Exception e)
        {
            Logger.LogError("SaveCharacter", "Unable to save character data! --> " + e);
            OnScreenAlertController.Instance.Show("Failed to save character data!", 2);
        }

        return false;
    }

    #endregion

    /// <summary>
    /// Removes the game save and its backup but leaves the settings files alone. File.Delete does
    /// not throw for a missing file, but if the first delete throws, the backup is not attempted.
    /// </summary>
    public static void DeleteSaveData()
    {
        try
        {
            File.Delete(GetSavePath());
            File.Delete(GetSaveBackupPath());
        }
        catch (Exception ex)
        {
            Logger.LogError("DeleteSaveData", ex);
        }
    }

    #region File Management Methods

    public static FileOperationResult RestoreBackedUpGameSaveData()
    {
        return RestoreBackedUpSaveData(GetSavePath(), GetSaveBackupPath(), "game");
    }

    public static FileOperationResult RestoreBackedUpSettingsSaveData()
    {
        return RestoreBackedUpSaveData(GetSettingsSavePath(), GetSettingsBackupPath(), "settings");
    }

    /// <summary>
    /// Returns NoData when there is no backup and Succeed after the copy. Returns Failed when the
    /// copy throws, and in that case also deletes the backup, so a later restore attempt returns
    /// NoData.
    /// </summary>
    private static FileOperationResult RestoreBackedUpSaveData(string savePath, string backupPath, string saveDataKind)
    {
        try
        {
            if (File.Exists(backupPath))
            {
                // Copies over the main file, so a copy that throws does not leave it deleted.
                File.Copy(backupPath, savePath, true);
                return FileOperationResult.Succeed;
            }
            else
            {
                return FileOperationResult.NoData;
            }
        }
        catch (Exception ex)
        {
            Logger.LogError("RestoreBackedUpSaveData", string.Format("Unable to restore backed up {0} save data! --> {1}", saveDataKind, ex.ToString()));

            //	If backed-up data is also corrupted, delete it.
            try
            {
                File.Delete(backupPath);
            }
            catch (Exception)
            {
                Logger.LogError("RestoreBackedUpSaveData", string.Format("Unable to delete corrupted backed up {0} save data! --> {1}", saveDataKind, ex.ToString()));
            }
        }

        return FileOperationResult.Failed;
    }

    /// <summary>
    /// The old backup is deleted first because File.Copy without overwrite throws when the
    /// destination exists. If the main file is missing, the result is no backup at all. If the copy
    /// fails after the delete, no backup remains and false is returned.
    /// </summary>
    private static bool BackupSaveData(string savePath, string backupPath, string saveDataKind)
    {
        try
        {
            if (File.Exists(backupPath))
                File.Delete(backupPath);

            if (File.Exists(savePath))
                File.Copy(savePath, backupPath);

            return true;
        }
        catch (Exception ex)
        {
            Logger.LogError("BackupSaveData", string.Format("Unable to backup {0} save data! --> {1}", saveDataKind, ex.ToString()));
        }

        return false;
    }

    private static string GetSavePath()
    {
        // All four paths sit directly in Application.persistentDataPath; only the file names
        // differ.
        return Path.Combine(Application.persistentDataPath, SAVE_FILE_NAME);
    }

    private static string GetSaveBackupPath()
    {
        return Path.Combine(Application.persistentDataPath, SAVE_BACKUP_FILE_NAME);
    }

    private static string GetSettingsSavePath()
    {
        return Path.Combine(Application.persistentDataPath, SETTINGS_FILE_NAME);
    }

    private static string GetSettingsBackupPath()
    {
        return Path.Combine(Application.persistentDataPath, SETTINGS_BACKUP_FILE_NAME);
    }

    /// <summary>
    /// Extension used by every load: it returns the stored value when the tag exists, otherwise
    /// currentValue. For example, when TUTORIAL_PLAYED_TAG is absent, IsTutorialPlayed keeps its
    /// in-memory value.
    /// </summary>
    private static T TryToRead<T>(this ES2Reader reader, T currentValue, string tag)
    {
        if (reader.TagExists(tag))
            return reader.Read<T>(tag);
        else
            return currentValue;
    }

    #endregion
}
