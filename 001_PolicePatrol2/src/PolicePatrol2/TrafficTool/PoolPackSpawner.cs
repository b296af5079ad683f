using UnityEngine;

namespace PolicePatrol2.TrafficTool
{
    /// <summary>
    /// Switches a road section's objects for its RoadPackController. The player's side shows all
    /// of the section; the ghost side (AI cars driving where the player is not) needs only what
    /// cars drive on. The ghost objects stay on while either side is active.
    /// </summary>
    public class PoolPackSpawner : MonoBehaviour
    {
        [Tooltip("What the player sees on this section")]
        [SerializeField]
        private GameObject[] playerObjects;

        [Tooltip("What cars drive on (road colliders); on for the player and for AI cars")]
        [SerializeField]
        private GameObject[] ghostObjects;

        private bool playerActive;
        private bool ghostActive;

        public void Activate()
        {
            playerActive = true;
            Apply();
        }

        public void ActivateGhost()
        {
            ghostActive = true;
            Apply();
        }

        public void Deactivate()
        {
            playerActive = false;
            Apply();
        }

        public void DeactivateGhost()
        {
            ghostActive = false;
            Apply();
        }

        public void DeactivateForce()
        {
            playerActive = false;
            ghostActive = false;
            Apply();
        }

        private void Apply()
        {
            for (int i = 0; i < playerObjects.Length; i++)
            {
                playerObjects[i].SetActive(playerActive);
            }
            for (int i = 0; i < ghostObjects.Length; i++)
            {
                ghostObjects[i].SetActive(playerActive || ghostActive);
            }
        }
    }
}
