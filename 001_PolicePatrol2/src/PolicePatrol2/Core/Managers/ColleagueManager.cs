/*
 * Spawns and tracks the player's partners: up to maxColleagueCount ground partners, held in both
 * the Colleague slot array and colleagueList, plus an air partner. InitColleague and
 * InitAirCollegue use up the owned item, spawn its prefab under whichever level or free-ride
 * manager exists, show a dialog line and save. They then either show the object at once or hand it
 * to PlayCutscene. CounterPlus advances colleagueCounter, the slot index that PlayCutscene reads,
 * once the partner in that slot is active. DestroyColleague removes everything and resets the
 * counter and flags.
 */
using PolicePatrol2.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PolicePatrol2.Core.Managers
{
    public class ColleagueManager : MonoBehaviour
    {
        /// <summary>
        /// Also sizes the Colleague array in Awake, so slots 0 to 2 match the list limit checked in
        /// InitColleague.
        /// </summary>
        public const int maxColleagueCount = 3;
        const int delayStart = 2;
        public static ColleagueManager Instance { get; private set; }
        public List<GameObject> colleagueList = new List<GameObject>();
        public DialogManager.MessageDataClass[] messages;
        public DialogManager.MessageDataClass[] heliMessage;
        public GameObject[] CutscenesCar;
        public GameObject[] CutscenesHeli;
        EnemyAIController currentColleagueAi;
        public static bool isExistCollegue { get; private set; }
        public static bool isExistAirCollegue { get; private set; }
        [HideInInspector]
        public GameObject[] Colleague;
        [HideInInspector]
        public GameObject airCollegue;
        [HideInInspector]
        public int colleagueCounter;
        /// <summary>
        /// Gives a random entry from colleagueList, or null when the list is empty.
        /// </summary>
        public GameObject GetAColleague
        {
            get
            {
                if (colleagueList.Count > 0)
                {
                    Debug.Log(colleagueList.Count);
                    return colleagueList[Random.Range(0, colleagueList.Count)];
                }
                return null;
            }
        }
        private void Awake()
        {
            Colleague = new GameObject[maxColleagueCount];
            // Instance is only set here, so other scripts can use it only after this object's
            // Awake.
            Instance = this;
        }

        private void Update()
        {

        }


        public bool InitColleague()
        {
            // Fails without an owned item or once maxColleagueCount partners exist; the list
            // resets only in DestroyColleague.
            if (DatabaseManager.Instance.Colleague.HaveItem() == false || colleagueList.Count >= maxColleagueCount)
            {
                return false;
            }
            var itemData = DatabaseManager.Instance.Colleague.ItemNow;
            // Each partner takes the next slot, even while an earlier one is not counted yet.
            int slot = colleagueList.Count;
            // Parented to LevelManager when one exists, otherwise to FreeRideManager.
            Colleague[slot] = Instantiate(itemData.Item, LevelManager.Instance ? LevelManager.Instance.transform : FreeRideManager.Instance.transform);
            currentColleagueAi = Colleague[slot].GetComponent<EnemyAIController>();
            colleagueList.Add(Colleague[slot]);
            itemData.Use();

            // Assigns the player's neighboursFrontOccupied value to the new partner's
            // PoolPackActivator.
            currentColleagueAi.GetComponent<global::PolicePatrol2.Core.Pool.PoolPackActivator>().occupiedRoadpack = SingltonPersistantMonoBehaviour<PolicePatrol2.VehicleCarPlayerManager>.Instance.GetComponent<global::PolicePatrol2.Core.Pool.PoolPackActivator>().neighboursFrontOccupied;
            DialogManager.Instance.Show(messages[Random.Range(0, messages.Length)]);
            DatabaseManager.Instance.Colleague.Save();

            // Only the first ground partner (slot 0) gets an intro cutscene; later ones appear
            // at once.
            if (CutscenesCar.Length != 0 && slot < 1)
            {
                StartCoroutine(PlayCutscene(false));
            }
            else
            {
                Colleague[slot].SetActive(true);
            }
            // Started for every ground partner, whether or not a cutscene plays.
            StartCoroutine(CounterPlus());
            isExistCollegue = true;
            return true;
        }

        /// <summary>
        /// Unlike InitColleague, this checks no count. Its only condition is owning an air item,
        /// and airCollegue holds the latest spawn.
        /// </summary>
        public bool InitAirCollegue()
        {
            if (DatabaseManager.Instance.Colleague.HaveAirItem() == false)
            {
                return false;
            }
            isExistAirCollegue = true;
            var itemData = DatabaseManager.Instance.Colleague.AirItemNow;
            airCollegue = Instantiate(itemData.Item, LevelManager.Instance ? LevelManager.Instance.transform : FreeRideManager.Instance.transform);
            itemData.UseAirColleague();
            if (heliMessage.Length != 0)
                DialogManager.Instance.Show(heliMessage[Random.Range(0, heliMessage.Length)]);
            DatabaseManager.Instance.Colleague.Save();
            if (CutscenesHeli.Length != 0)
            {
                StartCoroutine(PlayCutscene(true));
            }
            else
            {
                airCollegue.SetActive(true);
            }
            return true;
        }

        GameObject initPos;
        IEnumerator PlayCutscene(bool airCutScene)
        {
            // Ground cutscenes use the slot at colleagueCounter, which is 0 for the first partner
            // after a reset.
            Transform tr = airCutScene ? airCollegue.transform : Colleague[colleagueCounter].transform;
            yield return null;
            if (airCutScene)
            {
                airCollegue.SetActive(false);
            }
            else
            {
                Colleague[colleagueCounter].SetActive(false);
            }
            Vector3 tempV = Vector3.zero;
            // One anchor object is created on first use, parented to this manager, and reused by
            // later cutscenes.
            if (!initPos)
            {
                initPos = new GameObject("initPos");
                initPos.transform.parent = transform;
            }
            yield return new WaitForSeconds(delayStart);
            // The cutscene waits delayStart seconds, then waits until the dialog shown by the Init
            // method has closed.
            yield return new WaitWhile(() => DialogManager.Instance.isShowing);
            GameObject cutscene = Instantiate(airCutScene ? CutscenesHeli[Random.Range(0, CutscenesHeli.Length)] : CutscenesCar[Random.Range(0, CutscenesCar.Length)]);
            tempV = tr.eulerAngles;
            // Only yaw is kept, e.g. euler angles (12, 90, 3) become (0, 90, 0), so the anchor
            // handed to the cinematic stands level.
            tempV.x = 0;
            tempV.z = 0;
            tr.eulerAngles = tempV;
            initPos.transform.SetPositionAndRotation(tr.position, tr.rotation);
            cutscene.GetComponent<CinematicController>().Init(initPos.transform);
            cutscene.SetActive(true);
            if (airCutScene)
            {
                airCollegue.SetActive(true);
            }
            else
            {
                // The hidden partner reappears as the cutscene starts.
                Colleague[colleagueCounter].SetActive(true);
            }
        }

        IEnumerator CounterPlus()
        {
            // Waits 3 seconds, then until the slot at colleagueCounter is active, for example once
            // PlayCutscene shows it. Only then does the counter move on to the next slot.
            yield return new WaitForSeconds(3);
            yield return new WaitWhile(() => Colleague[colleagueCounter].activeSelf == false);
            colleagueCounter++;
        }

        public void DestroyColleague()
        {
            // Entries in the Colleague array are not cleared here. InitColleague overwrites them
            // when it refills from slot 0.
            for (int i = 0; i < colleagueList.Count; i++)
            {
                Destroy(colleagueList[i]);
            }
            if (airCollegue)
            {
                Destroy(airCollegue);
            }
            isExistCollegue = false;
            isExistAirCollegue = false;
            // Resetting the counter and clearing the list let InitColleague start again from slot
            // 0 with the full maxColleagueCount allowance.
            colleagueCounter = 0;
            colleagueList.Clear();
            VehicleControlHUDController.Instance.ColleagueButtonShow(false);
            VehicleControlHUDController.Instance.AirColleagueButtonShow(false);
        }
    }
}
