using System.Collections.Generic;
using UnityEngine;

namespace PolicePatrol2.Core.Pool
{
    /// <summary>
    /// Keeps the road sections around a car active: the car occupies the section it is on and that
    /// section's neighbours, registering on each (as the player, or as a ghost for AI cars), and
    /// moves on when a neighbour is nearer than the section it occupies. activeLst holds every
    /// section that someone occupies.
    /// </summary>
    public class PoolPackActivator : MonoBehaviour
    {
        public static readonly List<RoadPackController> activeLst = new List<RoadPackController>();

        private static readonly List<PoolPackActivator> activators = new List<PoolPackActivator>();

        /// <summary>
        /// The player car's activator.
        /// </summary>
        public static PoolPackActivator Instance { get; private set; }

        /// <summary>
        /// The section the car is on.
        /// </summary>
        public RoadPackController occupied { get; private set; }

        /// <summary>
        /// The section to start on, set before the car starts (e.g. a colleague starts on the
        /// section ahead of the player); none starts on the nearest section.
        /// </summary>
        [HideInInspector]
        public RoadPackController occupiedRoadpack;

        /// <summary>
        /// Sections checked for moving on, every this many frames.
        /// </summary>
        [SerializeField]
        private int checkFrames = 10;

        private readonly List<RoadPackController> registered = new List<RoadPackController>();
        private bool isPlayer;

        /// <summary>
        /// The neighbour of the occupied section most straight ahead of the car; the occupied section
        /// itself when it has no neighbour ahead.
        /// </summary>
        public RoadPackController neighboursFrontOccupied
        {
            get
            {
                RoadPackController front = occupied;
                float best = 0;
                if (occupied)
                {
                    for (int i = 0; i < occupied.neighbours.Length; i++)
                    {
                        float ahead = Vector3.Dot(transform.forward, (occupied.neighbours[i].transform.position - transform.position).normalized);
                        if (ahead > best)
                        {
                            best = ahead;
                            front = occupied.neighbours[i];
                        }
                    }
                }
                return front;
            }
        }

        public static void AddToActiveLst(RoadPackController pack)
        {
            if (!activeLst.Contains(pack))
            {
                activeLst.Add(pack);
            }
        }

        public static void RemoveAtActiveLst(RoadPackController pack)
        {
            activeLst.Remove(pack);
        }

        /// <summary>
        /// Switches every section off and forgets every occupation (a level ends).
        /// </summary>
        public static void DeactivateAllPacks()
        {
            RoadPackController[] packs = activeLst.ToArray();
            for (int i = 0; i < packs.Length; i++)
            {
                if (packs[i])
                {
                    packs[i].DeactivateForce();
                }
            }
            activeLst.Clear();
            for (int i = 0; i < activators.Count; i++)
            {
                activators[i].registered.Clear();
                activators[i].occupied = null;
            }
        }

        private void Awake()
        {
            isPlayer = GetComponent<VehicleCarPlayerManager>();
            if (isPlayer)
            {
                Instance = this;
            }
        }

        private void OnEnable()
        {
            activators.Add(this);
        }

        private void OnDisable()
        {
            activators.Remove(this);
            UnregisterAll();
            occupied = null;
        }

        private void Start()
        {
            if (!occupied)
            {
                Occupy(occupiedRoadpack ? occupiedRoadpack : Nearest(FindObjectsOfType<RoadPackController>()));
            }
        }

        /// <summary>
        /// Occupies the section of that name; an empty or unknown name takes the nearest section.
        /// </summary>
        public void ResetOccupied(string roadpackName)
        {
            RoadPackController[] packs = FindObjectsOfType<RoadPackController>();
            RoadPackController pack = null;
            for (int i = 0; i < packs.Length; i++)
            {
                if (!string.IsNullOrEmpty(roadpackName) && packs[i].name == roadpackName)
                {
                    pack = packs[i];
                }
            }
            UnregisterAll();
            occupied = null;
            Occupy(pack ? pack : Nearest(packs));
        }

        private void Update()
        {
            if (!occupied || Time.frameCount % checkFrames != 0)
            {
                return;
            }
            List<RoadPackController> around = new List<RoadPackController>(occupied.neighbours);
            around.Add(occupied);
            RoadPackController nearest = Nearest(around.ToArray());
            if (nearest != occupied)
            {
                Occupy(nearest);
            }
        }

        private void Occupy(RoadPackController pack)
        {
            if (!pack)
            {
                return;
            }
            List<RoadPackController> wanted = new List<RoadPackController>(pack.neighbours);
            wanted.Add(pack);
            for (int i = registered.Count - 1; i >= 0; i--)
            {
                if (!wanted.Contains(registered[i]))
                {
                    if (registered[i])
                    {
                        registered[i].UnRegister(transform, isPlayer);
                    }
                    registered.RemoveAt(i);
                }
            }
            for (int i = 0; i < wanted.Count; i++)
            {
                if (wanted[i] && !registered.Contains(wanted[i]))
                {
                    wanted[i].Register(transform, isPlayer);
                    registered.Add(wanted[i]);
                }
            }
            occupied = pack;
        }

        private void UnregisterAll()
        {
            for (int i = 0; i < registered.Count; i++)
            {
                if (registered[i])
                {
                    registered[i].UnRegister(transform, isPlayer);
                }
            }
            registered.Clear();
        }

        private RoadPackController Nearest(RoadPackController[] packs)
        {
            RoadPackController nearest = null;
            float nearestDistance = float.MaxValue;
            for (int i = 0; i < packs.Length; i++)
            {
                if (!packs[i])
                {
                    continue;
                }
                float distance = Vector3.Distance(transform.position, packs[i].transform.position);
                if (distance < nearestDistance)
                {
                    nearestDistance = distance;
                    nearest = packs[i];
                }
            }
            return nearest;
        }
    }
}
