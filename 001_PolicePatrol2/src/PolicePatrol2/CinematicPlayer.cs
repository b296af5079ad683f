/*
 * Instantiates a cinematic prefab and starts it at a spawn point, keeping the instance so it can
 * be destroyed later.
 */
using UnityEngine;

namespace PolicePatrol2
{
    [System.Serializable]
    public class CinematicPlayer
    {
        public PolicePatrol2.CinematicController spawned;
        public PolicePatrol2.CinematicController prefab;
        public Transform spawnPoint;
        public PolicePatrol2.CinematicController Spawn()
        {
            if(!prefab)
                return null;
            
            // Init runs immediately, so spawning pauses the game and starts playback.
            spawned = Object.Instantiate(prefab.gameObject).GetComponent<PolicePatrol2.CinematicController>();
            spawned.Init(spawnPoint);
            return spawned;
        }
        public void Destroy()
        {
            // Removes the instance without calling EndCinematic, so nothing Init changed is
            // restored.
            if(spawned)
                Object.Destroy(spawned.gameObject);
        }
    }
}
