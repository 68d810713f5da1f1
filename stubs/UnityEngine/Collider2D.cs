// Stand-in for Unity's UnityEngine.Collider2D, BoxCollider2D and CircleCollider2D: axis-aligned boxes
// in the world, placed by the transform's position, the offset and the transform's lossy scale
// (rotation is ignored). Physics2D tests them; a collider belongs to the Rigidbody2D on its object
// or on a parent.
using System;

using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        /// <summary>Every collider made, for the physics world to go over.</summary>
        internal static readonly List<Collider2D> all = new List<Collider2D>();

        protected Collider2D() { all.Add(this); }

        /// <summary>The collider's width and height in the world, for the given lossy scale.</summary>
        internal abstract Vector2 WorldSize(Vector3 scale);

        public Bounds bounds
        {
            get
            {
                Vector3 p = transform.position, s = transform.lossyScale;
                return new Bounds(new Vector3(p.x + offset.x * s.x, p.y + offset.y * s.y, p.z), WorldSize(s));
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        internal override Vector2 WorldSize(Vector3 scale)
        {
            return new Vector2(size.x * Math.Abs(scale.x), size.y * Math.Abs(scale.y));
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Vector2 WorldSize(Vector3 scale)
        {
            float d = 2f * radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));
            return new Vector2(d, d);
        }
    }
}
