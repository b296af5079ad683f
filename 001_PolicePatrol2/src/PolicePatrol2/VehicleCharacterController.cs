/*
 * Sets the gun data this vehicle character uses when the component is enabled. Player-controlled
 * characters take the database's current gun, and others take the serialized custom gun's Get
 * value.
 */
using UnityEngine;

namespace PolicePatrol2
{
    public class VehicleCharacterController : MonoBehaviour
    {
        [SerializeField] private bool playerControl;

        [SerializeField, Tooltip("PlayerControl == true ? Leave this part")]
        private DatabaseManager.GunsDataClass.CustomGunClass CustomGun;

        [SerializeField] private Animator animator;

        [SerializeField] private Transform gunRoot;

        DatabaseManager.GunsDataClass.GunDataClass gunNow;

        float reloadTimeStart, lastRateFire;

        /// <summary>
        /// OnEnable runs on every enable, so gunNow is refetched each time the component is
        /// re-enabled.
        /// </summary>
        private void OnEnable()
        {
            if (playerControl)
            {
                gunNow = DatabaseManager.Instance.GunsData.Now;
            }
            else
            {
                gunNow = CustomGun.Get;
            }
        }

        public void Update()
        {
            if (playerControl) return;
        }
    }
}
