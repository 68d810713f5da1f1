/*
 * Once at start, in worlds below index 3, lowers a thorn turned 90 degrees from world right to the
 * next whole y minus its half scaled sprite width.
 */
using UnityEngine;

public class SingleThornController : MonoBehaviour
{
    private void Start()
    {
        var angle = Vector2.Angle(transform.right, Vector2.right);
        var worldIndex = LevelManager.Instance.WorldIndex;
        var halfWidth = GetComponent<SpriteRenderer>().bounds.extents.x * transform.localScale.x;
        var targetY = Mathf.Ceil(transform.position.y);

        if (worldIndex < 3f && Mathf.Approximately(angle, 90f))
        {
            transform.position = new Vector2(transform.position.x, targetY - halfWidth);
        }

        // Removes only this component.
        Destroy(this);
    }
}
