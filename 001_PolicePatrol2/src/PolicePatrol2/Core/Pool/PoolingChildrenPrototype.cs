/*
 * Turns the children of this object on when the main camera is within Distance and off otherwise,
 * checking Step of them per physics step in a repeating sweep. Start hides every child and begins
 * the sweep if a camera exists, and Update starts it later once a camera first appears.
 */
using System.Collections;
using UnityEngine;

namespace PolicePatrol2.Core.Pool
{
    public class PoolingChildrenPrototype : MonoBehaviour
    {

        public int Distance = 100;
        public int Step = 5;
        private Transform[] ChildrenObjects;
        private Transform Player;
        // Use this for initialization
        void Start()
        {
            if (Camera.main)
                Player = Camera.main.transform;

            ChildrenObjects = GetComponentsInChildren<Transform>();
            // GetComponentsInChildren puts this object's own Transform first, so overwriting slot
            // 0 with the first child keeps the parent itself active; the first child is then
            // checked twice per sweep.
            ChildrenObjects[0] = ChildrenObjects[1];

            foreach (var ch in ChildrenObjects)
            {
                ch.gameObject.SetActive(false);
            }
            if (Player)
                StartCoroutine(CheckDistance());
        }

        // Update is called once per frame
        void Update()
        {
            if (TimeManager.PauseGameState)
                return;
            if (!Player)
            {
                if (Camera.main)
                {
                    Player = Camera.main.transform;
                    // The scan starts here when the camera appears after Start.
                    StartCoroutine(CheckDistance());
                }
            }

        }

        IEnumerator CheckDistance()
        {
            int K = 0;
            GameObject Element = ChildrenObjects[0].gameObject;
            // The sweep runs until the last checked child is destroyed or the camera reference is
            // lost.
            while (Element)
            {

                if (!Player)
                    break;
                for (int i = K; i < K + Step; i++)
                {
                    if (i >= ChildrenObjects.Length)
                        break;
                    Element = ChildrenObjects[i].gameObject;
                    if (Vector3.Distance(Player.position, Element.transform.position) < Distance)
                    {
                        Element.gameObject.SetActive(true);
                    }
                    else
                    {
                        Element.gameObject.SetActive(false);
                    }


                }
                // Example: 12 entries and Step 5 check entries 0 to 4, then 5 to 9, then 10 and
                // 11, and wrap back to 0 because 10 + 5 reaches 12.
                if (K + Step >= ChildrenObjects.Length)
                    K = 0;
                else
                    K += Step;


                yield return new WaitForFixedUpdate();
            }
        }
    }
}
