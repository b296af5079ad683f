using UnityEngine;

namespace PolicePatrol2
{
    public static class VectorHelper
    {
        /// <summary>
        /// The angle in degrees, about the vertical axis, from the forward of from to target:
        /// 0 straight ahead, positive to the left, negative to the right, up to ±180 behind. Set
        /// as the z rotation of a HUD arrow, it points the arrow at the target.
        /// </summary>
        public static float DistanceY(Transform from, Vector3 target)
        {
            Vector3 local = from.InverseTransformDirection(target - from.position);
            return Mathf.Atan2(-local.x, local.z) * Mathf.Rad2Deg;
        }
    }
}
