/*
 * Tints every child sprite with the colour for the current world index. While a collider on a
 * layer in targetMask stays inside the trigger, its parent's CustomMonoBehaviour takes this damage
 * each physics step.
 */
using UnityEngine;

public class ThornController : MonoBehaviour
{
    [Space]
    public LayerMask targetMask;
    public Color[] colors;
    public float damage = 30f;

    private void Start()
    {
        var renderers = GetComponentsInChildren<SpriteRenderer>();

        foreach (var renderer in renderers)
        {
            renderer.color = colors[LevelManager.Instance.WorldIndex];
        }
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        if (targetMask.ContainsLayer(other.gameObject.layer))
        {
            var cmb = other.transform.parent.GetComponent<CustomMonoBehaviour>();
            cmb.ApplyDamage(new DamageInfo { amount = damage });
        }
    }
}
