/*
 * Destroys its game object destroyAfter seconds after Start, five by default.
 */
using UnityEngine;using System.Collections;

public class SkidmarkDestroyer : MonoBehaviour 
{
	public float destroyAfter = 5.0f;
	
	void Start () 
	{
		StartCoroutine(Destroyer());
	}
	
	IEnumerator Destroyer()
	{
		yield return new WaitForSeconds(destroyAfter);
		Destroy(this.gameObject);
	}
}
