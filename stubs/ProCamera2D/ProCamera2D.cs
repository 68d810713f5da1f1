// Stand-in for ProCamera2D's camera component: it keeps its targets and follows them in
// LateUpdate, snapping its object (x, y) to the influence-weighted mean of their positions plus
// offsets; z stays as it is. Its follow moves by the frame's scaled time, so while the game is
// paused the camera stays where it is.
using System.Collections.Generic;
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    public class ProCamera2D : MonoBehaviour
    {
        private readonly List<CameraTarget> cameraTargets = new List<CameraTarget>();

        public IReadOnlyList<CameraTarget> CameraTargets
        {
            get { return cameraTargets; }
        }

        /// <summary>
        /// The duration is not used: the camera snaps to its targets.
        /// </summary>
        public CameraTarget AddCameraTarget(Transform targetTransform, float targetInfluenceH = 1f, float targetInfluenceV = 1f, float duration = 0f, Vector2 targetOffset = default(Vector2))
        {
            CameraTarget target = new CameraTarget
            {
                TargetTransform = targetTransform,
                TargetInfluenceH = targetInfluenceH,
                TargetInfluenceV = targetInfluenceV,
                TargetOffset = targetOffset
            };
            cameraTargets.Add(target);
            return target;
        }

        public void RemoveAllCameraTargets(float duration = 0f)
        {
            cameraTargets.Clear();
        }

        public void MoveCameraInstantlyToPosition(Vector2 cameraPos)
        {
            transform.position = new Vector3(cameraPos.x, cameraPos.y, transform.position.z);
        }

        private void LateUpdate()
        {
            // Destroyed targets stop counting.
            cameraTargets.RemoveAll(t => t.TargetTransform == null);
            if (Time.deltaTime == 0f) return;

            float sumX = 0f, sumY = 0f, weightX = 0f, weightY = 0f;
            foreach (CameraTarget target in cameraTargets)
            {
                Vector3 position = target.TargetTransform.position;
                sumX += (position.x + target.TargetOffset.x) * target.TargetInfluenceH;
                sumY += (position.y + target.TargetOffset.y) * target.TargetInfluenceV;
                weightX += target.TargetInfluenceH;
                weightY += target.TargetInfluenceV;
            }

            Vector3 cameraPosition = transform.position;
            if (weightX > 0f)
                cameraPosition.x = sumX / weightX;
            if (weightY > 0f)
                cameraPosition.y = sumY / weightY;
            transform.position = cameraPosition;
        }
    }

    /// <summary>
    /// One followed transform with its influences and offset.
    /// </summary>
    public class CameraTarget
    {
        public Transform TargetTransform;
        public float TargetInfluenceH;
        public float TargetInfluenceV;
        public Vector2 TargetOffset;
    }
}
