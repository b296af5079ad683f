using System.Collections;
using UnityEngine;

namespace PolicePatrol2.Core.Managers.SpecialWeather
{
    /// <summary>
    /// The special weather running now (GameManager.specialweatherType).
    /// </summary>
    public enum WeatherEnum
    {
        Normal,
        Rain,
        Snow
    }

    /// <summary>
    /// A rain or snow effect (GameManager keeps one of each). Active starts its particles at a rate
    /// drawn from minMaxParticle and flashes lightning by lightningChance; Stop pauses it (e.g. in a
    /// tunnel) and starts it again; Deactive lets the particles fade, ForceStop ends at once.
    /// </summary>
    public class SpecialWeatherManager : MonoBehaviour
    {
        /// <summary>
        /// Chance (0..1) of a lightning flash at each check.
        /// </summary>
        [HideInInspector]
        public float lightningChance;

        /// <summary>
        /// Particles per second: a rate between x and y.
        /// </summary>
        [HideInInspector]
        public Vector2Int minMaxParticle;

        [SerializeField]
        private ParticleSystem[] particles;

        [SerializeField]
        private Light lightning;

        [SerializeField]
        private AudioSource thunder;

        /// <summary>
        /// Seconds between lightning checks.
        /// </summary>
        [SerializeField]
        private float lightningCheckTime = 5f;

        [SerializeField]
        private float lightningFlashTime = 0.2f;

        private Coroutine lightningProcess;
        private Coroutine deactiveProcess;

        public void Active()
        {
            if (deactiveProcess != null)
            {
                StopCoroutine(deactiveProcess);
                deactiveProcess = null;
            }
            float rate = Random.Range(minMaxParticle.x, minMaxParticle.y);
            for (int i = 0; i < particles.Length; i++)
            {
                ParticleSystem.EmissionModule emission = particles[i].emission;
                emission.rateOverTime = rate;
                particles[i].Play();
            }
            StartLightning();
        }

        /// <summary>
        /// True stops the effect where it is (e.g. the car entered a tunnel); false starts it again.
        /// </summary>
        public void Stop(bool value)
        {
            for (int i = 0; i < particles.Length; i++)
            {
                if (value)
                {
                    particles[i].Stop();
                }
                else
                {
                    particles[i].Play();
                }
            }
            if (value)
            {
                StopLightning();
            }
            else
            {
                StartLightning();
            }
        }

        /// <summary>
        /// Stops emitting and turns the object off once the last particles are gone.
        /// </summary>
        public void Deactive(GameObject root)
        {
            StopLightning();
            for (int i = 0; i < particles.Length; i++)
            {
                particles[i].Stop();
            }
            if (deactiveProcess != null)
            {
                StopCoroutine(deactiveProcess);
            }
            deactiveProcess = StartCoroutine(DeactiveAfterParticles(root));
        }

        /// <summary>
        /// Ends the effect and turns the object off at once.
        /// </summary>
        public void ForceStop(GameObject root)
        {
            StopLightning();
            if (deactiveProcess != null)
            {
                StopCoroutine(deactiveProcess);
                deactiveProcess = null;
            }
            for (int i = 0; i < particles.Length; i++)
            {
                particles[i].Stop();
            }
            root.SetActive(false);
        }

        private IEnumerator DeactiveAfterParticles(GameObject root)
        {
            bool alive = true;
            while (alive)
            {
                alive = false;
                for (int i = 0; i < particles.Length; i++)
                {
                    alive |= particles[i].IsAlive();
                }
                yield return null;
            }
            deactiveProcess = null;
            root.SetActive(false);
        }

        private void StartLightning()
        {
            StopLightning();
            if (lightning && lightningChance > 0 && gameObject.activeInHierarchy)
            {
                lightningProcess = StartCoroutine(Lightning());
            }
        }

        private void StopLightning()
        {
            if (lightningProcess != null)
            {
                StopCoroutine(lightningProcess);
                lightningProcess = null;
            }
            if (lightning)
            {
                lightning.enabled = false;
            }
        }

        private IEnumerator Lightning()
        {
            while (true)
            {
                yield return new WaitForSeconds(lightningCheckTime);
                if (Random.value < lightningChance)
                {
                    lightning.enabled = true;
                    if (thunder)
                    {
                        thunder.Play();
                    }
                    yield return new WaitForSeconds(lightningFlashTime);
                    lightning.enabled = false;
                }
            }
        }
    }
}
