/*
 * Stores a traffic car's current lane and waypoint, set through Init, and runs a navigation step
 * each physics tick after Start caches the car's AI and the manager's lanes.
 */
using UnityEngine;

public class TSNavigationSimple : MonoBehaviour
{
    [HideInInspector]
    public int currentLane = 0;
    [HideInInspector]
    public int currentWaypoint = 0;

    TSTrafficAI carControllerAI;
    private TSLaneInfo[] allLanes;

    void Start()
    {
        carControllerAI = GetComponent<TSTrafficAI>();

        allLanes = TSMainManager.Instance.lanes;
    }

    void FixedUpdate()
    {
        NavigateToWaypoints();
    }

    public void Init(int laneIndex, int waypointIndex)
    {
		currentLane = laneIndex;
        currentWaypoint = waypointIndex;
    }

    /// <summary>
    /// The body is empty, so each FixedUpdate call currently does nothing.
    /// </summary>
    public void NavigateToWaypoints()
    {
    }
}
