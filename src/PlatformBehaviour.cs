/*
 * Side-view movement on a Rigidbody2D. BaseUpdate detects ground and starts jumps, and
 * BaseFixedUpdate sets velocity from input, caps falls, turns the visuals to face the movement and
 * adds a decaying knockback velocity. Body and ColliderBounds must be assigned before either runs.
 * The two methods share the isGrounded and isFalling flags and call the OnGrounded, OnJump and
 * OnFall hooks when these change.
 */
using UnityEngine;

public abstract class PlatformBehaviour : CustomMonoBehaviour
{
    [Header("Platform behaviour properties:")]
    [Space]
    public LayerMask groundMask;
    [Space]
    public Direction direction = Direction.Right;
    public GameObject visuals;

    private Vector2 additiveVelocity;
    /// <summary>
    /// The knockback velocity decays by 200 units per second.
    /// </summary>
    private float decelerationOfAdditiveVelocity = 200.0f;
    private float maxFallSpeed = 30.0f;
    private float collisionOffsetX;
    private float jumpStrength = 24.0f;
    private bool isGrounded;
    private bool isFalling;
    private float moveSpeed;

    public float HorizontalInput
    { get; set; }
    public bool Jump
    { get; set; }
    public bool IsGrounded
    { get { return isGrounded; } }
    public float MoveSpeed
    { get { return moveSpeed; } set { moveSpeed = value; } }
    public System.Action GroundedAction
    { get; set; }
    protected Rigidbody2D Body
    { get; set; }
    protected Bounds ColliderBounds
    { get; set; }

    public void BaseUpdate()
    {
        RaycastHit2D raycastHit2D = CheckIfGrounded();

        if (raycastHit2D)
        {
            // A hit counts only on an upward-facing surface while the body is not rising, so it is
            // not grounded again while still rising from a jump.
            if (raycastHit2D.normal.y > 0.0f && Body.velocity.y <= 0.0f)
            {
                if (!isGrounded)
                {
                    isGrounded = true;
                    isFalling = false;
                    OnGrounded();
                }

                if (Jump)
                {
                    Body.velocity = new Vector2(Body.velocity.x, jumpStrength);
                    isGrounded = false;
                    isFalling = false;
                    OnJump();
                }

                // Returning skips the reset below and keeps the flag as it was set above.
                return;
            }
        }

        isGrounded = false;
    }

    public void BaseFixedUpdate()
    {
        // Horizontal velocity is rebuilt every step from input, so only additiveVelocity carries a
        // sideways push from one step to the next.
        Vector2 velocity = new Vector2(HorizontalInput.Sign() * moveSpeed, Body.velocity.y);

        if (velocity.y < 0.0f)
        {
            if (!isFalling)
            {
                isFalling = true;
                OnFall();
            }

            // Falls are capped, so a vertical speed of -40 becomes -30.
            if (velocity.y < -1f * maxFallSpeed)
                velocity.y = -1f * maxFallSpeed;
        }

        // Zero horizontal speed leaves the facing unchanged.
        if (Mathf.Abs(velocity.x) > 0.0f)
        {
            direction = (Direction)(velocity.x.Sign() >= 0.0f ? 1 : -1);
            SetDirection(direction);
        }

        // Inside FixedUpdate, Time.deltaTime returns the fixed timestep.
        float speedStep = decelerationOfAdditiveVelocity * Time.deltaTime;
        // With deltaTime 0.02, the step is 4, taken off each step. Any magnitude at or below 4
        // snaps to zero.
        if (additiveVelocity.magnitude > speedStep)
            additiveVelocity -= speedStep * additiveVelocity.normalized;
        else
            additiveVelocity = Vector2.zero;

        Body.velocity = velocity + additiveVelocity;
    }

    /// <summary>
    /// Forces add straight to the velocity, bypassing the physics engine, and fade out in
    /// BaseFixedUpdate.
    /// </summary>
    public void AddForce(Vector2 force)
    {
        additiveVelocity += force;
    }

    private RaycastHit2D CheckIfGrounded()
    {
        Vector3 startPoint = transform.position + 0.05f * Vector3.up;
        // The box is as wide as the collider, less collisionOffsetX on each side, and 0.1 high. It
        // starts 0.05 above the pivot and moves 0.2 down, so its centre ends 0.15 below the pivot.
        Vector3 boxSize = new Vector3(ColliderBounds.size.x - collisionOffsetX * 2.0f, 0.1f);
        return Physics2D.BoxCast(startPoint, boxSize, 0.0f, Vector2.down, 0.2f, groundMask);
    }

    #region Visuals
    public void SetDirection(Direction direction)
    {
        int sign = ((int)direction).SignInt();
        // Mirrors the visuals horizontally by the sign of the direction value.
        visuals.transform.localScale = new Vector3(sign, 1, 1);
    }
    #endregion

    protected virtual void OnJump()
    {

    }

    protected virtual void OnFall()
    {

    }

    protected virtual void OnGrounded()
    {

    }
}
