using System.Collections.Generic;
using PolicePatrol2.Core.Pool;
using UnityEngine;

/// <summary>
/// Keeps traffic around the player: while running, it puts cars on the lane points of the active
/// road sections (PoolPackActivator.activeLst) between minSpawnDistance and maxSpawnDistance from
/// the player, up to densityPercent of maxCars, and parks cars that fall farther behind than
/// despawnDistance. Parked cars are reused.
/// </summary>
public class TSTrafficSpawnerSimple : MonoBehaviour
{
    static TSTrafficSpawnerSimple instance;

    public static TSTrafficSpawnerSimple Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<TSTrafficSpawnerSimple>();
            }
            return instance;
        }
    }

    [Range(0, 100)]
    public float densityPercent = 50;

    [SerializeField]
    TSTrafficAISimple[] carPrefabs;

    [SerializeField]
    int maxCars = 30;

    [SerializeField]
    float minSpawnDistance = 60;

    [SerializeField]
    float maxSpawnDistance = 200;

    [SerializeField]
    float despawnDistance = 250;

    /// <summary>
    /// Cars nearer than this to a cutscene's point are parked.
    /// </summary>
    [SerializeField]
    float cutsceneClearRadius = 40;

    /// <summary>
    /// No car is put nearer than this to another.
    /// </summary>
    [SerializeField]
    float carSpacing = 10;

    [SerializeField]
    float checkTime = 1;

    readonly List<TSTrafficAISimple> cars = new List<TSTrafficAISimple>();
    bool running;
    float nextCheck;

    /// <summary>
    /// Starts the traffic and fills the road at once.
    /// </summary>
    public void InitializeTraffic()
    {
        running = true;
        Refill();
        nextCheck = Time.time + checkTime;
    }

    /// <summary>
    /// Parks every car and stops the traffic until the next InitializeTraffic.
    /// </summary>
    public void DespawnAll()
    {
        running = false;
        for (int i = 0; i < cars.Count; i++)
        {
            if (cars[i])
            {
                cars[i].gameObject.SetActive(false);
            }
        }
    }

    public void DespawnCutsceneClose(Transform point)
    {
        for (int i = 0; i < cars.Count; i++)
        {
            if (cars[i] && cars[i].gameObject.activeSelf && Vector3.Distance(cars[i].transform.position, point.position) < cutsceneClearRadius)
            {
                cars[i].gameObject.SetActive(false);
            }
        }
    }

    void Update()
    {
        if (!running || Time.time < nextCheck || !PoolPackActivator.Instance)
        {
            return;
        }
        nextCheck = Time.time + checkTime;
        Vector3 player = PoolPackActivator.Instance.transform.position;
        for (int i = 0; i < cars.Count; i++)
        {
            if (cars[i] && cars[i].gameObject.activeSelf && Vector3.Distance(cars[i].transform.position, player) > despawnDistance)
            {
                cars[i].gameObject.SetActive(false);
            }
        }
        Refill();
    }

    void Refill()
    {
        if (!PoolPackActivator.Instance || carPrefabs.Length == 0 || PoolPackActivator.activeLst.Count == 0 || !TSMainManager.Instance)
        {
            return;
        }
        Vector3 player = PoolPackActivator.Instance.transform.position;
        int wanted = Mathf.RoundToInt(maxCars * densityPercent / 100f);
        int active = 0;
        for (int i = 0; i < cars.Count; i++)
        {
            if (cars[i] && cars[i].gameObject.activeSelf)
            {
                active++;
            }
        }
        // A bounded number of random draws, so a road with few free points does not stall a frame.
        for (int tries = 0; active < wanted && tries < wanted * 4; tries++)
        {
            var pack = PoolPackActivator.activeLst[Random.Range(0, PoolPackActivator.activeLst.Count)];
            if (pack.lanesData.Length == 0)
            {
                continue;
            }
            PackLanesData lane = pack.lanesData[Random.Range(0, pack.lanesData.Length)];
            if (lane.pointIndexes.Length == 0)
            {
                continue;
            }
            int pointIndex = lane.pointIndexes[Random.Range(0, lane.pointIndexes.Length)];
            Vector3 position = TSMainManager.Instance.lanes[lane.laneIndex].points[pointIndex].point;
            float distance = Vector3.Distance(position, player);
            if (distance < minSpawnDistance || distance > maxSpawnDistance || Occupied(position))
            {
                continue;
            }
            TSTrafficAISimple car = GetParkedCar();
            car.gameObject.SetActive(true);
            car.Init(lane.laneIndex, pointIndex);
            active++;
        }
    }

    bool Occupied(Vector3 position)
    {
        for (int i = 0; i < cars.Count; i++)
        {
            if (cars[i] && cars[i].gameObject.activeSelf && Vector3.Distance(cars[i].transform.position, position) < carSpacing)
            {
                return true;
            }
        }
        return false;
    }

    TSTrafficAISimple GetParkedCar()
    {
        for (int i = 0; i < cars.Count; i++)
        {
            if (cars[i] && !cars[i].gameObject.activeSelf)
            {
                return cars[i];
            }
        }
        TSTrafficAISimple car = Instantiate(carPrefabs[Random.Range(0, carPrefabs.Length)], transform);
        cars.Add(car);
        return car;
    }
}
