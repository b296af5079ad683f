/*
 * Destroys its own game object once its particle system is no longer alive; an object without a
 * ParticleSystem is left alone.
 */
using UnityEngine;using System.Collections;

public class ParticleKiller : MonoBehaviour 
{
	private ParticleSystem ps;
	
	private void Start () 
	{
		if(ps = GetComponent<ParticleSystem>())
		{
			StartCoroutine(Kill());
		}
	}
	
	private IEnumerator Kill()
	{
		while(ps)
		{
			if(!ps.IsAlive())
			{
				Destroy(this.gameObject);
			}
			yield return null;
		}
		
		yield return null;
	}
}
