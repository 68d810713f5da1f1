/*
 * Watches the light stones under this object and ends the level from their events. Each stone
 * calls OnAnyLightStoneHealed or OnAnyLightStoneCorrupted on this parent. When every listed stone
 * is at full health, their damage is switched off and a coroutine salutes, waits and loads the
 * next level. A corrupted stone instead removes the cloud and sets the giant demon following.
 * CollectLightStones refills the list from child components.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/*
 * This class will manage the healing of the light stones, salute the player and go to the next level
 */
public class LightStoneContainerController : CustomMonoBehaviour
{
		#region Private Variables

    [Space]
    public List<LightStoneController> lightStoneControllerList;

    static LightStoneContainerController instance;
    #endregion

    #region Public Properties

    public static LightStoneContainerController Instance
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
        // Each waking instance overwrites the stored one, so Instance returns the last one to
        // wake.
        instance = this;
    }

    bool CheckIfAllLightStonesAreFullyHealed()
    {
        // Compares the raw health fields; All is true for an empty list.
        return lightStoneControllerList.All((LightStoneController x) => x.health >= x.healthMax);
    }

    void DoSalute()
    {
        if(CloudController.Instance != null)
        {
            Destroy(CloudController.Instance.gameObject);
        }

		GameManager.Instance.StopAllSpawnings();

        // Prepare player for next level:
        if(GameManager.Instance.PlayerInfo != null)
        {            
            PreparePlayerForNextLevel(GameManager.Instance.PlayerInfo);
            SoundFxManager.Instance.PlayLevelFinished();
        }

        // Counts every listed stone as saved, whether or not a player was present.
        GamePlayObserver.Instance.TotalSavedLightStoneCount += lightStoneControllerList.Count;
    }

    void PreparePlayerForNextLevel(PlayerInfo playerInfo)
    {
        playerInfo.PlayerController.IsInputEnabled.SetState(false, CallReason.Salute);
        playerInfo.PlayerController.AnimatorBase.Salute();
        playerInfo.PlayerController.DisableSpecialPower();
        playerInfo.PlayerController.isSpecialPowerCooledDown = true;
        // Damage stays off through the salute; GotoNextLevel switches it back on just before
        // loading.
        playerInfo.PlayerController.IsDamageEnabled = false;
    }

    void GotoNextLevel()
    {
        GameManager.Instance.PlayerInfo.PlayerController.IsDamageEnabled = true;
        GameManager.Instance.GotoNextLevel();
    }

    System.Collections.IEnumerator DoSaluteCoroutine()
    {
        DoSalute();
        yield return WaitForSecondsCoroutine(3);
        // After the fixed 3 seconds, the level change also waits for any level-up in progress to
        // finish.
        yield return new WaitUntil(() => !GameManager.Instance.PlayerInfo.PlayerController.IsLevelingUp);
        GotoNextLevel();
    }

    #endregion

    #region Public Methods

    public void CollectLightStones()
    {
        // Getting all the light stone in the level:
        lightStoneControllerList = transform.GetComponentsInChildren<LightStoneController>().ToList();
    }

    public void OnAnyLightStoneHealed()
    {
        if(CheckIfAllLightStonesAreFullyHealed())
        {
            lightStoneControllerList.ForEach(lightStoneController =>
            {
                // Switched off first so that self corruption ticks during the salute cannot lower
                // a stone again.
                lightStoneController.IsDamageEnabled = false;
            });
            StartCoroutine(DoSaluteCoroutine());
        }
    }

    public void OnAnyLightStoneCorrupted()
    {
        if(CloudController.Instance)
        {
            Destroy(CloudController.Instance.gameObject);
        }

        // The giant demon appears:
		if(GameManager.Instance.PlayerInfo != null)
		{
			GiantDemonController.Instance.StartToFollow();
		}
	}

    public void HealDeadLightStone()
    {
        // Only stones under 20% of their maximum change: with healthMax 100, a stone at 5 goes to
        // 20 and one at 30 is untouched. Setting Health rather than the field also refreshes the
        // tint and the smoke.
        lightStoneControllerList.Where(x => x.health < (x.healthMax * 0.2f)).ToList().ForEach(x =>
        {
            x.Health = x.healthMax * 0.2f;
            x.IsFullyHealed = false;
            x.IsFullyCorrupted = false;
            if(!x.Collider.enabled)
            {
                // Turns the feed collider and the self decay back on, since both were stopped when
                // the crystal fully corrupted.
                x.Collider.enabled = true;
                x.StartSelfCorruptionCoroutine();
            }
        });
    }

    #endregion
}
