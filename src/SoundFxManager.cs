/*
 * Plays named sound effects through one AudioSource. Each method picks its clip from the
 * serialized AudioClips group and passes an optional volume scale. The first instance to wake
 * becomes the static Instance that callers use. AudioClips only holds the clip references, grouped
 * by player, enemy, big reaper, game, weapon and UI.
 */
using UnityEngine;

public class SoundFxManager : CustomMonoBehaviour
{
	#region Private Variables

    [Header("References:")]
	public AudioSource audioSource;

	[Space]
	public AudioClips audioClips;

    static SoundFxManager instance;

	#endregion

	#region Public Properties

	public static SoundFxManager Instance
	{
		get
		{
			return instance;
		}
	}

	#endregion

	#region Private Methods

	void Awake()
	{
		if(!instance)
		{
			// A later manager is never registered, so every call through Instance reaches the
			// first one's source and clips.
			instance = this;
		}
	}

    #endregion

    #region Public Methods

    // Player:

    public void PlayPlayerAttack(float volumeScale = 1f)
    {
        // PlayOneShot layers clips on the source, so overlapping effects do not cut each other
        // off, and volumeScale multiplies the source volume. Attacks pass the whole array to
        // PlayOneShotRandom.
        audioSource.PlayOneShotRandom(audioClips.playerAttacks, volumeScale);
    }

    public void PlayPlayerThrow(float volumeScale = 1f)
    {
        audioSource.PlayOneShot(audioClips.playerThrow, volumeScale);
    }

    public void PlayPlayerJump(float volumeScale = 0.2f)
	{
        // Defaults under 1 (0.2 here and 0.3 for taking damage) make these quieter unless the
        // caller passes another scale.
        audioSource.PlayOneShot(audioClips.playerJump, volumeScale);
	}

    public void PlayPlayerLevelUp(float volumeScale = 1f)
    {
        audioSource.PlayOneShot(audioClips.playerLevelUp, volumeScale);
    }

    public void PlayPlayerGetDamage(float volumeScale = 0.3f)
    {
        audioSource.PlayOneShot(audioClips.playerGetDamage, volumeScale);
    }

    public void PlayPlayerDied(float volumeScale = 1f)
    {
        audioSource.PlayOneShot(audioClips.playerDied, volumeScale);
    }

    public void PlayPlayerResurrection(float volumeScale = 1f)
    {
        audioSource.PlayOneShot(audioClips.playerResurrection, volumeScale);
    }

    public void PlayPlayerActivateSpecialPower(float volumeScale = 1f)
    {
        audioSource.PlayOneShot(audioClips.playerActivateSpecialPower, volumeScale);
    }

    public void PlayPlayerHealthPotPickup(float volumeScale = 1f)
    {
        audioSource.PlayOneShot(audioClips.playerHealthPotPickup, volumeScale);
    }

    public void PlayPlayerBadCollectiblePickup(float volumeScale = 1f)
    {
        audioSource.PlayOneShot(audioClips.playerBadCollectiblePickup, volumeScale);
    }

    public void PlayPlayerCoinPickup(float volumeScale = 1f)
    {
        audioSource.PlayOneShot(audioClips.playerCoinPickup, volumeScale);
    }

    // Enemy:

    public void PlayNinjaAttack(float volumeScale = 1f)
    {
        // Enemy sounds share the same source and default to full volume.
        audioSource.PlayOneShot(audioClips.ninjaAttack, volumeScale);
    }

    public void PlayEnemyDied(float volumeScale = 1f)
    {
        audioSource.PlayOneShot(audioClips.enemyDied, volumeScale);
    }

    // Big Reaper:

    public void PlayBigReaperAppear(float volumeScale = 1f)
    {
        audioSource.PlayOneShot(audioClips.bigReaperAppear, volumeScale);
    }

    public void PlayBigReaperAttack(float volumeScale = 1f)
    {
        // Reads the field under its stored spelling, bigRepaerAttack.
        audioSource.PlayOneShot(audioClips.bigRepaerAttack, volumeScale);
    }

    public void PlayBigReaperDeath(float volumeScale = 1f)
    {
        audioSource.PlayOneShot(audioClips.bigReaperDeath, volumeScale);
    }

    // Game:

    public void PlayLevelFinished(float volumeScale = 1f)
    {
        // The light stone container plays this when a level is completed with a player present.
        audioSource.PlayOneShot(audioClips.levelFinished, volumeScale);
    }

    public void PlayWallExplosion(float volumeScale = 1f)
    {
        audioSource.PlayOneShot(audioClips.wallExplosion, volumeScale);
    }

    public void PlayLightStoneGetDamage(float volumeScale = 1f)
    {
        // LightStoneController.Corrupt plays this on each hit, self corruption ticks included, so
        // it can repeat every half second by default.
        audioSource.PlayOneShot(audioClips.lightStoneGetDamage, volumeScale);
    }

    // Weapon:

    public void PlayWeaponPickup(float volumeScale = 1f)
    {
        audioSource.PlayOneShot(audioClips.weaponPickup, volumeScale);
    }

    public void PlayWeaponUnlocked(float volumeScale = 1f)
    {
        audioSource.PlayOneShot(audioClips.weaponUnlocked, volumeScale);
    }

    public void PlayThrowableWeaponSalto(float volumeScale = 1f)
    {
        audioSource.PlayOneShot(audioClips.throwableWeaponSalto, volumeScale);
    }

    public void PlayBreakableBreak(float volumeScale = 1f)
    {
        // Like player attacks, this passes an array rather than a single clip.
        audioSource.PlayOneShotRandom(audioClips.breakableBreaks, volumeScale);
    }

    public void PlayBarrelExplode(float volumeScale = 1f)
    {
        audioSource.PlayOneShot(audioClips.barrelExplode, volumeScale);
    }

	public void PlayThunderBoltCharge(float volumeScale = 1)
	{
		// The integer default 1 converts to the float volume scale 1f.
		audioSource.PlayOneShot(audioClips.thunderBoltCharge, volumeScale);
	}

	public void PlayThunderBoltHit(float volumeScale = 1)
	{
		audioSource.PlayOneShot(audioClips.thunderBoltHit, volumeScale);
	}

	// UI:

	public void PlayUiNavigate(float volumeScale = 1f)
    {
        // UI sounds go through the same source as gameplay effects.
        audioSource.PlayOneShot(audioClips.uiNavigate, volumeScale);
    }

    public void PlayUiSelect(float volumeScale = 1f)
    {
        audioSource.PlayOneShot(audioClips.uiSelect, volumeScale);
    }

    public void PlayUiCount(float volumeScale = 1f)
    {
        audioSource.PlayOneShot(audioClips.uiCount, volumeScale);
    }

    public void PlayUiInventorySlotTouchError(float volumeScale = 1f)
    {
        audioSource.PlayOneShot(audioClips.uiInventorySlotTouchError, volumeScale);
    }

    public void PlayUiMarketCoinSpend(float volumeScale = 1f)
    {
        audioSource.PlayOneShot(audioClips.uiMarketCoinSpend, volumeScale);
    }

    #endregion
}

/// <summary>
/// Serializable, so the group appears as nested fields on the manager in the inspector.
/// </summary>
[System.Serializable]
public class AudioClips
{
    /// <summary>
    /// The header attaches to the first field below it, playerAttacks.
    /// </summary>
    [Header("Sound FXs:")]

    // Player:
    public AudioClip[] playerAttacks;
    public AudioClip playerThrow;
    public AudioClip playerJump;
	public AudioClip playerLevelUp;
	public AudioClip playerGetDamage;
	public AudioClip playerDied;
	public AudioClip playerResurrection;
	public AudioClip playerActivateSpecialPower;
	public AudioClip playerHealthPotPickup;
	public AudioClip playerBadCollectiblePickup;
	public AudioClip playerCoinPickup;

	// Enemy:
	public AudioClip ninjaAttack;
    public AudioClip enemyDied;

    // Big Reaper:
    public AudioClip bigReaperAppear;
    /// <summary>
    /// Spelled this way in both the serialized data and PlayBigReaperAttack; Unity serializes by
    /// field name, so renaming it drops the assigned clip.
    /// </summary>
    public AudioClip bigRepaerAttack;
    public AudioClip bigReaperDeath;

    // Game:
    public AudioClip levelFinished;
    public AudioClip wallExplosion;
    public AudioClip lightStoneGetDamage;

    // Weapon:
    public AudioClip weaponPickup;
    public AudioClip weaponUnlocked;
    public AudioClip throwableWeaponSalto;
    /// <summary>
    /// One of the two arrays in this group; every other field holds a single clip.
    /// </summary>
    public AudioClip[] breakableBreaks;
    public AudioClip barrelExplode;
	public AudioClip thunderBoltCharge;
    public AudioClip thunderBoltHit;

    // UI:
    public AudioClip uiNavigate;
    public AudioClip uiSelect;
    public AudioClip uiCount;
    public AudioClip uiInventorySlotTouchError;
    public AudioClip uiMarketCoinSpend;
}
