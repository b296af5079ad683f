/*
 * Records an overtake each time a traffic car leaves this trigger, but only while the HUD effects
 * root is active.
 */
using UnityEngine;
using PolicePatrol2.UI.FX;
using PolicePatrol2.UI;

public class OverTakeComboController : MonoBehaviour
{
	void OnTriggerExit(Collider other)
	{
		if(other.tag == "TrafficCar" && VehicleControlHUDController.Instance.HUDFX_Root.activeSelf)
		{
			MonoBehaviourSinglton<HUDFXManager>.Instance.AddOverTake("OverTake");
		}
	}
}
