// Stand-in for the traffic-system asset's types (not available here): the lane network data that the game's
// traffic and enemy code reads (lanes of points and their connectors), and the traffic car component.
using UnityEngine;

public class TSMainManager : MonoBehaviour
{
    static TSMainManager instance;

    public static TSMainManager Instance
    {
        get
        {
            if (instance == null) instance = FindObjectOfType<TSMainManager>();
            return instance;
        }
    }

    public TSLaneInfo[] lanes;
}

[System.Serializable]
public class TSLaneInfo
{
    public TSPoints[] points;
    public TSLaneConnector[] connectors;
}

[System.Serializable]
public class TSLaneConnector
{
    public int previousLane;
    public int nextLane;
    public TSPoints[] points;
}

[System.Serializable]
public class TSPoints
{
    public Vector3 point;
}

public class TSTrafficAI : MonoBehaviour
{
}
