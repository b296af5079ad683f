using System.Collections;
using UnityEngine;

namespace PolicePatrol2.UI
{
    /// <summary>
    /// The highlight behind a row of buttons: ChangePoint slides it to the button of that index.
    /// </summary>
    [System.Serializable]
    public class BackDynamicItemsClass
    {
        [SerializeField]
        private RectTransform back;

        /// <summary>
        /// Where the highlight stands for each index, in the buttons' order.
        /// </summary>
        [SerializeField]
        private RectTransform[] points;

        /// <summary>
        /// Seconds (real time) the slide takes.
        /// </summary>
        [SerializeField]
        private float moveTime = 0.2f;

        private MonoBehaviour runner;
        private Coroutine moving;

        /// <summary>
        /// The slides run as coroutines of the given page.
        /// </summary>
        public void Init(MonoBehaviour runner)
        {
            this.runner = runner;
        }

        public void ChangePoint(int index)
        {
            if (index >= points.Length)
            {
                return;
            }
            if (moving != null)
            {
                runner.StopCoroutine(moving);
            }
            moving = runner.StartCoroutine(Move(points[index].anchoredPosition));
        }

        private IEnumerator Move(Vector2 target)
        {
            Vector2 start = back.anchoredPosition;
            float time = 0;
            while (time < moveTime)
            {
                time += Time.unscaledDeltaTime;
                back.anchoredPosition = Vector2.Lerp(start, target, time / moveTime);
                yield return null;
            }
            back.anchoredPosition = target;
            moving = null;
        }
    }
}
