/*
 * Runs a level's weather: rain at a random rate when the current level asks for it, and the active
 * state of objects tagged Cloud. Play and Stop bracket a level. The cloud list is gathered on wake
 * and again a frame after Play, and entries destroyed meanwhile are skipped when toggling.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SceneEffectManager : CustomMonoBehaviour
{
    #region Private Variables

    [Header("References:")]
    public ParticleSystem rainEffect;

	static SceneEffectManager instance;
    LevelInfo currentLevelInfo;
    List<CloudController> cloudControllerList = new List<CloudController>();
    Coroutine rainCoroutine;
    #endregion

    #region Public Properties

    public static SceneEffectManager Instance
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
			instance = this;
		}

        // Called on the stored instance, so a second manager waking refreshes the first one's list
        // rather than its own.
        instance.GetCloudsInLevel();
	}

    void GetCloudsInLevel()
    {
        cloudControllerList.Clear();

        // Finds only active objects, so clouds already hidden by Stop are not picked up again
        // here.
        GameObject[] gameObjects = GameObject.FindGameObjectsWithTag("Cloud");
        if(gameObjects != null)
        {
            System.Array.ForEach(gameObjects, delegate(GameObject cloud)
            {
                // A tagged object without a CloudController adds null, which SetCloudsActiveState
                // skips.
                cloudControllerList.Add(cloud.GetComponent<CloudController>());
            });
        }
    }

    #endregion

    #region Public Methods

    public void Play()
    {
        currentLevelInfo = LevelManager.Instance.CurrentLevel;

        if(currentLevelInfo.willRain)
        {
            rainCoroutine = StartCoroutine(RainCoroutine());
        }

        SetCloudsActiveState(true);

        // The level's background manager spawns its clouds in its Start, after the level has
        // started the effects, so they are looked for a frame later.
        StartCoroutine(RunDelayedCoroutine(0f, GetCloudsInLevel));
    }

    public void Stop(bool startTheRainInstantlyOnNextPlay = false)
    {
        // Checked so that Stop before any rain started does not pass null to StopCoroutine.
        if(!ReferenceEquals(rainCoroutine, null))
        {
            StopCoroutine(rainCoroutine);
        }
        rainEffect.Stop();
        // Clear also removes raindrops already in the air, not just future emission.
        rainEffect.Clear();

        SetCloudsActiveState(false);
    }

    #endregion

    #region Private Methods

    void SetCloudsActiveState(bool state)
    {
        if(cloudControllerList.Count > 0)
        {
            cloudControllerList.ForEach(delegate(CloudController cloudController)
            {
                // Skips clouds that a level end or game over has destroyed.
                if(cloudController && cloudController.gameObject.activeSelf != state)
                {
                    cloudController.gameObject.SetActive(state);
                }
            });
        }
    }

    IEnumerator RainCoroutine()
    {
        while(true)
        {
            // The int overload gives 30 to 99 drops per second and a wait of 10 to 19 seconds
            // before the next change.
            float rainPerSecond = Random.Range(30, 100);
            float rainAmountRandomizationInterval = Random.Range(10, 20);

            ParticleSystem.EmissionModule emission = rainEffect.emission;
            ParticleSystem.MinMaxCurve rate = emission.rateOverTime;
            rate.constantMin = rainPerSecond;
            // A rate of 40 gives an emission range of 40 to 200.
            rate.constantMax = rainPerSecond * 5;
            emission.rateOverTime = rate;

            if(!rainEffect.isPlaying)
            {
                rainEffect.Clear();
                // Simulating one second before playing shows rain already falling instead of
                // starting from an empty sky.
                rainEffect.Simulate(1);
                rainEffect.Play();
            }

            yield return new WaitForSeconds(rainAmountRandomizationInterval);
        }
    }

    #endregion
}
