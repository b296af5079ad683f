using System.Collections.Generic;
using UnityEngine;

namespace PolicePatrol2
{
    /// <summary>
    /// A fixed route for an enemy car (a level target's AgentPath): its children, in order, are the
    /// route's points; critical points are where the car must slow down (a sharp turn). The level's
    /// triggers reach the route through Instance to move or slow the enemy driving it.
    /// </summary>
    public class EnemyPathController : MonoBehaviour
    {
        private static EnemyPathController instance;

        public static EnemyPathController Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<EnemyPathController>();
                }
                return instance;
            }
        }

        [SerializeField]
        private Transform[] criticalPoints;

        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// The children's positions, in order.
        /// </summary>
        public Vector3[] GetPath()
        {
            Vector3[] path = new Vector3[transform.childCount];
            for (int i = 0; i < path.Length; i++)
            {
                path[i] = transform.GetChild(i).position;
            }
            return path;
        }

        /// <summary>
        /// A new list each call, as the car removes the points it has passed.
        /// </summary>
        public List<Vector3> GetCritacalPoints()
        {
            List<Vector3> points = new List<Vector3>();
            for (int i = 0; i < criticalPoints.Length; i++)
            {
                points.Add(criticalPoints[i].position);
            }
            return points;
        }

        /// <summary>
        /// Puts the enemy driving this route at the point, facing its way.
        /// </summary>
        public void SetPoint(Transform point)
        {
            EnemyAIController enemy = GetEnemy();
            if (enemy)
            {
                enemy.transform.SetPositionAndRotation(point.position, point.rotation);
            }
        }

        /// <summary>
        /// Sets the speed of the enemy driving this route (EnemyCarController.SetSpeed).
        /// </summary>
        public void SetSpeedSingleEnemy(float speed)
        {
            EnemyAIController enemy = GetEnemy();
            if (enemy && enemy.carController)
            {
                enemy.carController.SetSpeed(speed);
            }
        }

        private EnemyAIController GetEnemy()
        {
            foreach (EnemyAIController enemy in FindObjectsOfType<EnemyAIController>())
            {
                if (enemy.enemyPath == this)
                {
                    return enemy;
                }
            }
            return null;
        }
    }
}
