using PolicePatrol2.Core.Managers;
using UnityEngine;

/// <summary>
/// A traffic car: drives along its lane of the traffic system (TSMainManager.lanes) at its cruise
/// speed and takes a connector leaving the lane at its end; changes lane when a siren, a horn or an
/// enemy asks; hurries off for a while when pushed (CarForceProcces). Its lights are on at night and
/// while it is in a tunnel (enterTunnle). With no way on at a lane's end it parks itself (inactive)
/// for the spawner to reuse.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class TSTrafficAISimple : MonoBehaviour
{
    /// <summary>
    /// Cruise speed, m/s.
    /// </summary>
    [SerializeField]
    float speed = 12f;

    [SerializeField]
    float hurryFactor = 1.5f;

    [SerializeField]
    float hurryTime = 3f;

    [SerializeField]
    float laneWidth = 4f;

    [SerializeField]
    float pointReachDistance = 2f;

    [SerializeField]
    GameObject[] carLights;

    [HideInInspector]
    public bool enterTunnle;

    Rigidbody body;
    int currentLane;
    int currentPoint;
    /// <summary>
    /// The points followed now: the lane's, or a connector's while on it.
    /// </summary>
    TSPoints[] path;
    bool onConnector;
    int connector;
    float hurryEnd;
    bool lightsOn;

    void Awake()
    {
        body = GetComponent<Rigidbody>();
    }

    /// <summary>
    /// Puts the car on that lane point, facing the lane's next point.
    /// </summary>
    public void Init(int laneIndex, int pointIndex)
    {
        currentLane = laneIndex;
        onConnector = false;
        path = TSMainManager.Instance.lanes[laneIndex].points;
        currentPoint = Mathf.Min(pointIndex + 1, path.Length - 1);
        transform.position = path[pointIndex].point;
        Face(path[currentPoint].point);
        body.velocity = Vector3.zero;
        hurryEnd = 0;
        enterTunnle = false;
        TurnOnOffCarLight(GameManager.isNight);
    }

    void FixedUpdate()
    {
        if (path == null)
        {
            return;
        }
        Vector3 target = path[currentPoint].point;
        if (Vector3.Distance(transform.position, target) < pointReachDistance && !NextPoint())
        {
            gameObject.SetActive(false);
            return;
        }
        target = path[currentPoint].point;
        float step = speed * (Time.time < hurryEnd ? hurryFactor : 1f) * Time.fixedDeltaTime;
        Vector3 toTarget = target - transform.position;
        Vector3 move = toTarget.magnitude <= step ? toTarget : toTarget.normalized * step;
        body.MovePosition(transform.position + move);
        Face(target);
    }

    void Update()
    {
        if (lightsOn && !enterTunnle && !GameManager.isNight)
        {
            TurnOnOffCarLight(false);
        }
    }

    /// <summary>
    /// Moves on to the next point: along the path, then onto a connector leaving the lane, then
    /// onto the connector's next lane. False when there is no way on.
    /// </summary>
    bool NextPoint()
    {
        if (currentPoint + 1 < path.Length)
        {
            currentPoint++;
            return true;
        }
        TSLaneInfo lane = TSMainManager.Instance.lanes[currentLane];
        if (onConnector)
        {
            currentLane = lane.connectors[connector].nextLane;
            path = TSMainManager.Instance.lanes[currentLane].points;
            onConnector = false;
        }
        else
        {
            int count = 0;
            for (int i = 0; i < lane.connectors.Length; i++)
            {
                if (lane.connectors[i].previousLane == currentLane)
                {
                    count++;
                }
            }
            if (count == 0)
            {
                return false;
            }
            int pick = Random.Range(0, count);
            for (int i = 0; i < lane.connectors.Length; i++)
            {
                if (lane.connectors[i].previousLane == currentLane && pick-- == 0)
                {
                    connector = i;
                }
            }
            path = lane.connectors[connector].points;
            onConnector = true;
        }
        currentPoint = 0;
        return path.Length > 0;
    }

    /// <summary>
    /// Changes to the lane beside the car on the asked side, then the other side.
    /// </summary>
    public void ChangeLane(bool rightFirst)
    {
        if (rightFirst)
        {
            if (!MoveToRightLane())
            {
                MoveToLeftLane();
            }
        }
        else if (!MoveToLeftLane())
        {
            MoveToRightLane();
        }
    }

    public bool MoveToRightLane()
    {
        return MoveToSideLane(1);
    }

    public bool MoveToLeftLane()
    {
        return MoveToSideLane(-1);
    }

    /// <summary>
    /// True hurries the car off for hurryTime seconds; false ends the hurry.
    /// </summary>
    public void CarForceProcces(bool value)
    {
        hurryEnd = value ? Time.time + hurryTime : 0;
    }

    public void TurnOnOffCarLight(bool value)
    {
        lightsOn = value;
        for (int i = 0; i < carLights.Length; i++)
        {
            carLights[i].SetActive(value);
        }
    }

    /// <summary>
    /// Finds a lane passing about one lane width to that side (1 right, -1 left) and going the car's
    /// way, and follows it from its next point. Not while on a connector.
    /// </summary>
    bool MoveToSideLane(int side)
    {
        if (path == null || onConnector)
        {
            return false;
        }
        Vector3 wanted = transform.position + transform.right * side * laneWidth;
        TSLaneInfo[] lanes = TSMainManager.Instance.lanes;
        for (int i = 0; i < lanes.Length; i++)
        {
            if (i == currentLane)
            {
                continue;
            }
            TSPoints[] points = lanes[i].points;
            for (int j = 0; j + 1 < points.Length; j++)
            {
                Vector3 segment = points[j + 1].point - points[j].point;
                float along = Mathf.Clamp01(Vector3.Dot(wanted - points[j].point, segment) / Vector3.Dot(segment, segment));
                Vector3 nearest = points[j].point + segment * along;
                if (Vector3.Distance(nearest, wanted) < laneWidth / 2 && Vector3.Dot(segment.normalized, transform.forward) > 0.7f)
                {
                    currentLane = i;
                    path = points;
                    currentPoint = j + 1;
                    return true;
                }
            }
        }
        return false;
    }

    void Face(Vector3 target)
    {
        Vector3 way = target - transform.position;
        way.y = 0;
        if (way != Vector3.zero)
        {
            transform.rotation = Quaternion.LookRotation(way);
        }
    }
}
