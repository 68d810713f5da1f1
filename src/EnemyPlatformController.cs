/*
 * Drives an enemy through the shared platform movement. It starts with horizontal input 1, probes
 * ahead for obstacles and records landings in two public flags.
 */
using UnityEngine;

public class EnemyPlatformController : PlatformBehaviour
{
    public bool firstTimeGround = false;
    public bool secondFalls = false;

    private void Start() {
        Body = GetComponent<Rigidbody2D>();
        ColliderBounds = GetComponent<BoxCollider2D>().bounds;

        HorizontalInput = 1f;
    }

    private void Update() {
        BaseUpdate();
    }

    private void FixedUpdate() {
        BaseFixedUpdate();
    }

    /// <summary>
    /// Tests a circle half a unit ahead in the facing direction and 0.55 units up, and returns true
    /// if anything on mask overlaps it.
    /// </summary>
    public bool FrontCheck(LayerMask mask, float size) {
        var dir = ((int) direction);
        var position = transform.position;
        var hit = Physics2D.OverlapCircle(new Vector2((position.x + dir * 0.5f), position.y + 0.55f), size, mask);
        return hit != null;
    }    

    /// <summary>
    /// The first landing sets firstTimeGround, and every later landing sets secondFalls.
    /// </summary>
    protected override void OnGrounded() {
        if (firstTimeGround)
        {
            secondFalls = true;
        }
        firstTimeGround = true;
    } 
}
