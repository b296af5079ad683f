/*
 * Shows FlareObjects while the nitro particle's emission rate is above 2 and hides them otherwise.
 * The flag makes each SetActive call happen only when that state changes. Separately, it plays a
 * preview of the nitro sound and fades it out.
 */
using UnityEngine;
using System.Collections;
using PolicePatrol2;

public class PlayerNitroController : MonoBehaviour
{
	public AudioClip nitroSound;
	public ParticleSystem nitroParticle;
	public GameObject FlareObjects;

	private bool flagEnableFlare = false;

	private bool isEmitting{ get { return nitroParticle.emissionRate > 2;}}

	private void OnEnable()
	{
		FlareObjects.SetActive(false);
	}

	private void Update()
	{
		if(flagEnableFlare && !isEmitting)
		{
			FlareObjects.SetActive(false);
			flagEnableFlare = false;
			return;
		}
		
		if(!flagEnableFlare && isEmitting)
		{
			FlareObjects.SetActive(true);
			flagEnableFlare = true;
		}
	}

	public void PlayPreviewSound() 
	{
		// Stopping the previous fade lets a repeated preview start again at full volume.
		StopAllCoroutines();
		GetComponent<AudioSource>().clip = nitroSound;
		GetComponent<AudioSource>().Play();
		StartCoroutine(FadeOutVolume());	
	}

	IEnumerator FadeOutVolume()
	{
		float timer = 1.5f;
		GetComponent<AudioSource>().volume = AudioManager.Instance.VolumeSFX;
		while (timer > 0)
		{
			// The volume starts at 1.5 × VolumeSFX and falls linearly, so with timer at 0.75 it is
			// 0.75 × VolumeSFX. Unscaled time keeps the fade running when the time scale is 0.
			GetComponent<AudioSource>().volume = timer * AudioManager.Instance.VolumeSFX;
			timer -= Time.unscaledDeltaTime;
			yield return new WaitForEndOfFrame();
		}
		GetComponent<AudioSource>().Stop();	
	}
}
