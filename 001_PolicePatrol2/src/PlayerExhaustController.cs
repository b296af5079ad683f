/*
 * Places a copy of the nitro prefab at each exhaust point and switches all the points on or off
 * together.
 */
using UnityEngine;using System.Collections;

public class PlayerExhaustController : MonoBehaviour 
{
	public AudioClip exhaustSound;
	public Transform[] nitroPoints;

	public void Init(GameObject nitroPrefab)
	{
		for(int i=0; i<nitroPoints.Length; i++)
		{
			// Each copy is parented to its point, so the activation calls below show or hide it.
			GameObject.Instantiate(nitroPrefab, nitroPoints[i].position, nitroPoints[i].rotation, nitroPoints[i]);
			nitroPoints[i].gameObject.SetActive(false);
		}
	}
	
	public void ActivateNitro()
	{
		for(int i=0;i<nitroPoints.Length;i++)
		{
			nitroPoints[i].gameObject.SetActive(true);
		}
	}
	
	public void DeactivateNitro()
	{
		for(int i=0; i<nitroPoints.Length; i++)
		{
			nitroPoints[i].gameObject.SetActive(false);
		}
	}
}
