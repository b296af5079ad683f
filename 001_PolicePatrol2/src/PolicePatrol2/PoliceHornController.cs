using System;
using UnityEngine;

namespace PolicePatrol2
{
    /// <summary>
    /// The police horns, by the vehicle's horn customize index: the garage plays the one being
    /// previewed; on the road the selected one sounds and sets how far and how hard the horn
    /// pushes traffic aside (VehicleCarPlayerManager.HornState).
    /// </summary>
    public class PoliceHornController : MonoBehaviour
    {
        [Serializable]
        public class HornClass
        {
            public AudioClip clip;
            /// <summary>How far ahead, in metres, the horn reaches.</summary>
            public float rayDistance = 30f;
            /// <summary>Added to a 0..0.1 roll, it must beat a traffic car's mass / 20000 to move it aside.</summary>
            public float hornPower = 0.1f;
        }

        [SerializeField] HornClass[] horns;

        /// <summary>The selected vehicle's horn, from Init.</summary>
        public HornClass nowHorn { get; private set; }

        public void Init()
        {
            nowHorn = GetHorn(DatabaseManager.Instance.VehiclesData.vehicleNow.HornCustomize.indexSelected);
        }

        public void HornInPreview(int index)
        {
            AudioManager.Instance.PlayOneShot(GetHorn(index).clip);
        }

        /// <summary>Sounds the horn; hit is what it reached (a traffic car's name, the enemy tag) or null.</summary>
        public void HornInGame(string hit)
        {
            AudioManager.Instance.PlayOneShot(nowHorn.clip);
        }

        /// <summary>An index past the list gives the first horn, as the customize items do; no horns give a silent one.</summary>
        HornClass GetHorn(int index)
        {
            if (horns.Length == 0)
            {
                return new HornClass();
            }
            return index < horns.Length ? horns[index] : horns[0];
        }
    }
}
