// Stand-in for LINQ to GameObject (Unity.Linq): the two traversal helpers src/ calls.
using UnityEngine;

namespace Unity.Linq
{
    public static class GameObjectExtensions
    {
        /// <summary>
        /// The first direct child with that name, or null.
        /// </summary>
        public static GameObject Child(this GameObject origin, string name)
        {
            foreach (Transform child in origin.transform)
            {
                if (child.name == name)
                    return child.gameObject;
            }
            return null;
        }

        /// <summary>
        /// Destroys the object (at the end of the frame); a missing object is skipped, as Child
        /// gives null when there is no such child.
        /// </summary>
        public static void Destroy(this GameObject self)
        {
            if (self != null)
                Object.Destroy(self);
        }
    }
}
