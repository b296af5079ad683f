using System;
using System.Collections;
using SleekRender;
using UnityEngine;
using UnityEngine.UI;

namespace PolicePatrol2
{
    /// <summary>
    /// Moves values from where they are now to a target over a number of seconds. Each tween is a
    /// coroutine on a hidden "Tween" object, so it goes on when the caller's object is disabled.
    /// The returned Coroutine can be given to StopTween. Game time is used unless unscaledTime is set.
    /// </summary>
    public static class Tween
    {
        private const string BlendProperty = "_Blend";

        private sealed class Runner : MonoBehaviour { }

        private static Runner runner;

        private static Runner Host
        {
            get
            {
                if (!runner)
                {
                    GameObject go = new GameObject("Tween");
                    UnityEngine.Object.DontDestroyOnLoad(go);
                    runner = go.AddComponent<Runner>();
                }
                return runner;
            }
        }

        /// <summary>
        /// Stops the tween it is given.
        /// </summary>
        public static Coroutine StopTween
        {
            set
            {
                if (value != null && runner)
                {
                    runner.StopCoroutine(value);
                }
            }
        }

        public static void StopAllTween()
        {
            if (runner)
            {
                runner.StopAllCoroutines();
            }
        }

        /// <summary>
        /// Calls setter each frame with a value going from from to to.
        /// </summary>
        public static Coroutine LerpTo(Action<float> setter, float from, float to, float duration, bool unscaledTime = false)
        {
            return Run(duration, unscaledTime, k => setter(Mathf.Lerp(from, to, k)));
        }

        public static Coroutine LerpTo(Action<Color> setter, Color from, Color to, float duration, bool unscaledTime = false)
        {
            return Run(duration, unscaledTime, k => setter(Color.Lerp(from, to, k)));
        }

        /// <summary>
        /// Calls action once duration seconds have passed, as the tweens started with it end.
        /// </summary>
        public static Coroutine LerpToEndAction(Action action, float duration)
        {
            return Run(duration, false, null, action);
        }

        public static Coroutine FillAmountLerp(Image image, float to, float duration, bool unscaledTime = false, Action onEnd = null)
        {
            float from = image.fillAmount;
            return Run(duration, unscaledTime, k => image.fillAmount = Mathf.Lerp(from, to, k), onEnd);
        }

        public static Coroutine ScaleToLerp(this Transform transform, Vector3 to, float duration, bool unscaledTime = false, Action onEnd = null)
        {
            Vector3 from = transform.localScale;
            return Run(duration, unscaledTime, k => transform.localScale = Vector3.Lerp(from, to, k), onEnd);
        }

        /// <summary>
        /// Turns transform to the given local Euler angles.
        /// </summary>
        public static Coroutine RotateToLerp(Transform transform, Vector3 localEulerAngles, float duration)
        {
            Quaternion from = transform.localRotation;
            Quaternion to = Quaternion.Euler(localEulerAngles);
            return Run(duration, false, k => transform.localRotation = Quaternion.Lerp(from, to, k));
        }

        /// <summary>
        /// Moves the "_Blend" value of material, which mixes in the snow colour.
        /// </summary>
        public static Coroutine BlendMaterilaColorLerpTo(Material material, float to, float duration)
        {
            float from = material.GetFloat(BlendProperty);
            return Run(duration, false, k => material.SetFloat(BlendProperty, Mathf.Lerp(from, to, k)));
        }

        /// <summary>
        /// Moves the post-process values of settings to those of to, the same fields that
        /// GameManager copies into its runtime settings. Does nothing if either is missing.
        /// </summary>
        public static Coroutine SleekRendrerSettingLerpTo(SleekRenderSettings settings, SleekRenderSettings to, float duration)
        {
            if (!settings || !to)
            {
                return null;
            }
            float bloomIntensity = settings.bloomIntensity;
            float bloomThreshold = settings.bloomThreshold;
            Color bloomTint = settings.bloomTint;
            Color colorize = settings.colorize;
            float vignetteBeginRadius = settings.vignetteBeginRadius;
            float vignetteExpandRadius = settings.vignetteExpandRadius;
            Color vignetteColor = settings.vignetteColor;
            float contrast = settings.contrast;
            float brightness = settings.brightness;
            return Run(duration, false, k =>
            {
                settings.bloomIntensity = Mathf.Lerp(bloomIntensity, to.bloomIntensity, k);
                settings.bloomThreshold = Mathf.Lerp(bloomThreshold, to.bloomThreshold, k);
                settings.bloomTint = Color.Lerp(bloomTint, to.bloomTint, k);
                settings.colorize = Color.Lerp(colorize, to.colorize, k);
                settings.vignetteBeginRadius = Mathf.Lerp(vignetteBeginRadius, to.vignetteBeginRadius, k);
                settings.vignetteExpandRadius = Mathf.Lerp(vignetteExpandRadius, to.vignetteExpandRadius, k);
                settings.vignetteColor = Color.Lerp(vignetteColor, to.vignetteColor, k);
                settings.contrast = Mathf.Lerp(contrast, to.contrast, k);
                settings.brightness = Mathf.Lerp(brightness, to.brightness, k);
            });
        }

        private static Coroutine Run(float duration, bool unscaledTime, Action<float> step, Action onEnd = null)
        {
            return Host.StartCoroutine(Lerp(duration, unscaledTime, step, onEnd));
        }

        /// <summary>
        /// Calls step with the share of duration gone, from 0 on the first frame to exactly 1 on
        /// the last, then onEnd.
        /// </summary>
        private static IEnumerator Lerp(float duration, bool unscaledTime, Action<float> step, Action onEnd)
        {
            for (float t = 0f; t < duration; t += unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime)
            {
                if (step != null)
                {
                    step(t / duration);
                }
                yield return null;
            }
            if (step != null)
            {
                step(1f);
            }
            if (onEnd != null)
            {
                onEnd();
            }
        }
    }
}
