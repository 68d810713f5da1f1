using System.Collections;
using UnityEngine;

/// <summary>
/// The storm cloud of a level: it drifts after the hero at its own height and now and then strikes
/// at the hero with a thunder bolt. Levels destroy it when they end.
/// </summary>
public class CloudController : CustomMonoBehaviour
{
    [Range(0.5f, 10f)]
    public float followSpeed = 2f;
    [Space]
    public float minThunderPeriod = 8f;
    public float maxThunderPeriod = 16f;
    /// <summary>
    /// Seconds between the charge sound and the strike, the hero's time to get away.
    /// </summary>
    public float thunderChargeDuration = 1f;

    public static CloudController Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Switching the cloud off stops its strikes; switching it on starts a new wait.
    /// </summary>
    private void OnEnable()
    {
        StartCoroutine(ThunderCoroutine());
    }

    private void Update()
    {
        PlayerInfo playerInfo = GameManager.Instance.PlayerInfo;

        if (playerInfo != null && playerInfo.PlayerController)
        {
            Vector3 target = new Vector3(playerInfo.PlayerController.transform.position.x, transform.position.y, transform.position.z);
            transform.position = Vector3.MoveTowards(transform.position, target, followSpeed * Time.deltaTime);
        }
    }

    private IEnumerator ThunderCoroutine()
    {
        while (true)
        {
            yield return WaitForSecondsCoroutine(Random.Range(minThunderPeriod, maxThunderPeriod));

            SoundFxManager.Instance.PlayThunderBoltCharge();
            yield return WaitForSecondsCoroutine(thunderChargeDuration);

            SoundFxManager.Instance.PlayThunderBoltHit();
            // The flash and the bolt run on their own controllers, so that they end even when the
            // cloud is destroyed meanwhile.
            ThunderEffectController.Instance.StartCoroutine(ThunderEffectController.Instance.ThunderCoroutine());
            ThunderBoltEffectController.Instance.StartCoroutine(ThunderBoltEffectController.Instance.ThunderBoltEffectCoroutine());
        }
    }
}
