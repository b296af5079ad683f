/*
 * ChangeState switches every GameObject in elements on or off together.
 */
using UnityEngine;

namespace PolicePatrol2
{
    public class VehicleComponentController : MonoBehaviour
    {
        public GameObject[] elements;

        public void ChangeState(bool value)
        {
            // A null array or null entry throws here.
            for (int i = 0; i < elements.Length; ++i)
            {
                elements[i].SetActive(value);
            }
        }
    }
}
