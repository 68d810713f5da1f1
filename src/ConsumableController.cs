using UnityEngine;

/// <summary>
/// Root of a pickup in the world (potions, speed boost, invulnerability orb); the hero finds it from
/// the pickup's collider and consumes it.
/// </summary>
public class ConsumableController : MonoBehaviour
{
    public void Destroy()
    {
        Destroy(gameObject);
    }
}
