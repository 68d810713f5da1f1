// Stand-in for Unity's UnityEngine.Rigidbody2D and ForceMode2D: each fixed step (Physics2D.Simulate)
// a simulated body moves by its velocity, a non-kinematic one also falls by gravity and lands on
// top of solid colliders (non-trigger colliders with no body). It turns by its angular velocity.
using System;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        /// <summary>How far below a solid's top the body's bottom may start and still land on it.</summary>
        const float Skin = 0.01f;

        public float gravityScale = 1f;
        public bool isKinematic;
        public bool simulated = true;

        [NonSerialized] Vector2 force;
        [NonSerialized] bool moving;
        [NonSerialized] Vector2 moveTarget;

        [field: NonSerialized] public Vector2 velocity { get; set; }

        /// <summary>Degrees per second around Z.</summary>
        [field: NonSerialized] public float angularVelocity { get; set; }

        /// <summary>Puts the body at the position on the next fixed step.</summary>
        public void MovePosition(Vector2 position)
        {
            moving = true;
            moveTarget = position;
        }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse) velocity += force;
            else this.force += force;
        }

        /// <summary>One fixed step, among the live colliders, their bodies and their bounds.</summary>
        internal void Step(float dt, Collider2D[] colliders, Rigidbody2D[] owners, Bounds[] bounds)
        {
            Vector3 p = transform.position;
            if (moving)
            {
                moving = false;
                transform.position = new Vector3(moveTarget.x, moveTarget.y, p.z);
                return;
            }
            if (!isKinematic) velocity += (Physics2D.gravity * gravityScale + force) * dt;
            force = Vector2.zero;
            Vector2 step = velocity * dt;
            if (!isKinematic && step.y < 0f) step.y = Land(step, colliders, owners, bounds);
            transform.position = new Vector3(p.x + step.x, p.y + step.y, p.z);
            if (angularVelocity != 0f) transform.Rotate(0f, 0f, angularVelocity * dt);
        }

        /// <summary>
        /// The vertical step of a falling body: cut short on the highest solid top that its solid
        /// colliders cross on the way down, and then its downward velocity is zeroed.
        /// </summary>
        float Land(Vector2 step, Collider2D[] colliders, Rigidbody2D[] owners, Bounds[] bounds)
        {
            float minX = float.PositiveInfinity, maxX = float.NegativeInfinity, bottom = float.PositiveInfinity;
            for (int i = 0; i < colliders.Length; i++)
            {
                if (owners[i] != this || colliders[i].isTrigger || !colliders[i].enabled) continue;
                Bounds b = bounds[i];
                minX = Math.Min(minX, b.min.x);
                maxX = Math.Max(maxX, b.max.x);
                bottom = Math.Min(bottom, b.min.y);
            }
            if (float.IsPositiveInfinity(bottom)) return step.y;

            float top = float.NegativeInfinity;
            for (int i = 0; i < colliders.Length; i++)
            {
                if (owners[i] != null || colliders[i].isTrigger || !colliders[i].enabled) continue;
                Bounds b = bounds[i];
                float solidTop = b.max.y;
                if (solidTop > bottom + Skin || solidTop < bottom + step.y || solidTop <= top) continue;
                if (b.min.x >= maxX + step.x || b.max.x <= minX + step.x) continue;
                top = solidTop;
            }
            if (float.IsNegativeInfinity(top)) return step.y;
            velocity = new Vector2(velocity.x, 0f);
            return top - bottom;
        }
    }
}
