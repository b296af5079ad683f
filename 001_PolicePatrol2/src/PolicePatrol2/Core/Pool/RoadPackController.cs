/*
 * Tracks which objects occupy this road pack and switches its PoolPackSpawner on and off to match,
 * keeping player and ghost occupants in separate counts. Register and UnRegister add or drop a
 * transform from occupied and move the matching count through AddDepth and RemoveDepth or their
 * Ghost versions; the first occupant of a kind activates that kind in the spawner and the last one
 * deactivates it. The pack joins PoolPackActivator's active list when the first occupant of either
 * kind arrives and leaves it only once both counts are zero. It also hands out restart points and
 * neighbouring paths from its serialized arrays.
 */
using System.Collections.Generic;
using UnityEngine;
using PolicePatrol2.TrafficTool;

namespace PolicePatrol2.Core.Pool

{
    [RequireComponent(typeof(PoolPackSpawner))]
    public class RoadPackController : MonoBehaviour
    {
        /// <summary>
        /// Shared by both kinds, so a transform is recorded once whatever isPlayer value it came
        /// with.
        /// </summary>
        public List<Transform> occupied = new List<Transform>();
        int occupiedCount;
        int occupiedGhostCount;
        public RoadPackController[] neighbours;
        public PackLanesData[] lanesData;
        public Transform startPoint;
        public Transform[] restartPoints;
        PoolPackSpawner packSpawner;
        public PathDataClass[] paths;

        [System.Serializable]
        public class PathDataClass
        {
            [SerializeField]
            string name;

            public Transform[] path;
        }
        public Transform[] GetRestartPoints
        {
            get
            {
                return restartPoints;
            }
        }
        public Transform GetRandomRestartPoint
        {
            get
            {
                return restartPoints[UnityEngine.Random.Range(0, restartPoints.Length)];
            }
        }
        /// <summary>
        /// Linear scan that keeps the closest point; ties keep the earlier one, and with fewer than
        /// two points index 0 is returned.
        /// </summary>
        public Transform GetRestartPointByNearstToMyPoint(Transform point)
        {
            var tempTransform = restartPoints[0];
            if (restartPoints.Length < 2)
                return tempTransform;
            for (int i = 1; i < restartPoints.Length; i++)
            {
                if (Vector3.Distance(point.position, tempTransform.position) > Vector3.Distance(point.position, restartPoints[i].position))
                {
                    tempTransform = restartPoints[i];
                }
            }
            return tempTransform;
        }

        private void Awake()
        {
            packSpawner = GetComponent<PoolPackSpawner>();
        }



        /// <summary>
        /// Paths are matched by reference; the first path, or one not found in paths, returns
        /// itself.
        /// </summary>
        public PathDataClass GetNeighbourUp(PathDataClass path)
        {
            for (int i = 0; i < paths.Length; i++)
            {
                if (paths[i] == path)
                {
                    if (i > 0)
                    {
                        return paths[i - 1];
                    }
                    else
                        return path;

                }
            }
            return path;



        }

        /// <summary>
        /// Mirror of GetNeighbourUp: the last path, or one not found, returns itself.
        /// </summary>
        public PathDataClass GetNeighbourDown(PathDataClass path)
        {
            for (int i = 0; i < paths.Length; i++)
            {
                if (paths[i] == path)
                {
                    if (i < paths.Length - 1)
                    {
                        return paths[i + 1];
                    }
                    else
                        return path;

                }
            }
            return path;
        }

        public void Register(Transform self, bool isPlayer)
        {
            // A transform already listed is ignored, so repeat calls never raise a count twice.
            if (occupied.Count > 0)
                for (int i = 0; i < occupied.Count; i++)
                {
                    if (occupied[i] == self)
                    {
                        return;
                    }
                }
            occupied.Add(self);
            if (isPlayer)
                AddDepth();
            else
                AddGhostDepth();
        }
        public void UnRegister(Transform self, bool isPlayer)
        {
            // A transform not in the list changes nothing, but an empty list deactivates the given
            // kind outright.
            if (occupied.Count > 0)
            {
                for (int i = 0; i < occupied.Count; i++)
                {
                    if (occupied[i] == self)
                    {
                        occupied.Remove(self);
                        if (isPlayer)
                            RemoveDepth();
                        else
                            RemoveGhostDepth();
                        break;
                    }
                }
            }
            else
                Deactivate(isPlayer);
        }


        public void AddDepth()
        {
            if (occupiedCount == 0)
            {
                Activate(true);
            }
            occupiedCount++;
        }

        public void RemoveDepth()
        {
            // A count pushed below zero is reset to zero by Deactivate, so extra removals still
            // end in a single deactivation and a zero count.
            occupiedCount--;
            if (occupiedCount <= 0)
            {
                Deactivate(true);
            }
        }
        public void AddGhostDepth()
        {
            if (occupiedGhostCount == 0)
            {
                Activate(false);
            }
            occupiedGhostCount++;
        }

        public void RemoveGhostDepth()
        {
            occupiedGhostCount--;
            if (occupiedGhostCount <= 0)
            {
                Deactivate(false);
            }
        }
        public void Activate(bool isPlayer)
        {
            if (!packSpawner)
                packSpawner = GetComponent<PoolPackSpawner>();
            if (isPlayer)
                packSpawner.Activate();
            else
                packSpawner.ActivateGhost();
            // The other count being zero means this is the pack's first occupant of either kind.
            if ((isPlayer && occupiedGhostCount == 0) || (!isPlayer && occupiedCount == 0))
                PoolPackActivator.AddToActiveLst(this);
        }
        public void Deactivate(bool isPlayer)
        {
            if (!packSpawner)
                packSpawner = GetComponent<PoolPackSpawner>();
            if (isPlayer)
            {
                packSpawner.Deactivate();
                occupiedCount = 0;
            }
            else
            {
                packSpawner.DeactivateGhost();
                occupiedGhostCount = 0;
            }
            if (occupiedCount == 0 && occupiedGhostCount == 0)
                PoolPackActivator.RemoveAtActiveLst(this);
        }

        /// <summary>
        /// Resets both counts and the list and removes the pack from the active list whoever is
        /// still registered. It uses packSpawner directly, so Awake or an earlier Activate must
        /// already have set it.
        /// </summary>
        public void DeactivateForce()
        {
            occupiedGhostCount = occupiedCount = 0;
            occupied.Clear();
            packSpawner.DeactivateForce();
            PoolPackActivator.RemoveAtActiveLst(this);
        }
    }
}
