using UnityEngine;

namespace PolicePatrol2
{
    /// <summary>
    /// A police car's siren: while on, its lights show and its sound loops. The player's car reads
    /// DistanceEffect and TrafficSensitivityPercent to push traffic aside.
    /// </summary>
    public class PoliceSirenController : MonoBehaviour
    {
        /// <summary>How far ahead, in metres, traffic hears the siren.</summary>
        public float DistanceEffect = 30f;
        /// <summary>Chance, 0 to 100, that a car that hears it changes lane.</summary>
        public float TrafficSensitivityPercent = 50f;

        [SerializeField] GameObject sirenLights;
        [SerializeField] AudioSource sirenSound;

        public bool sirenState { get; private set; }

        public void ChangeState()
        {
            ChangeState(!sirenState);
        }

        public void ChangeState(bool value)
        {
            sirenState = value;
            if (sirenLights)
            {
                sirenLights.SetActive(value);
            }
            if (sirenSound)
            {
                if (value)
                {
                    sirenSound.loop = true;
                    sirenSound.volume = AudioManager.Instance ? AudioManager.Instance.VolumeSFX : 1f;
                    sirenSound.Play();
                }
                else
                {
                    sirenSound.Stop();
                }
            }
        }
    }
}
