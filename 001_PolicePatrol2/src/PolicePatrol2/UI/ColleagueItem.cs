/*
 * Fills one colleague card from a DatabaseManager item and animates its selected look. Set chooses
 * between the counter panel and the lock panel by comparing the current visual level with the
 * item's needed level. The overload that takes an action also wires the button, so Awake must have
 * run before it is called. Active and Deactive tween the scale with sizes and durations read from
 * ColleaguePage, and toggle the check mark.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PolicePatrol2.UI
{
    public class ColleagueItem : MonoBehaviour
    {
        private Button btn;

        [SerializeField] private GameObject pricePannel;
        [SerializeField] private GameObject counterPannel;
        [SerializeField] private GameObject lockPannel;

        [SerializeField] private Text countTxt;
        [SerializeField] private Text priceTxt;
        [SerializeField] private Text name;
        [SerializeField] private Text levelNeededTxt;
        [SerializeField] private Image splashImg;
        [SerializeField] private Image checkImg;

        public void Awake()
        {
            btn = GetComponent<Button>();
        }

        public void Set(DatabaseManager.ColleagueClass.ItemClass item)
        {
            // The card is locked while the level is below neededLvl: at level 4 with neededLvl 5
            // it is locked, and at level 5 it is not.
            bool locked = DatabaseManager.Instance.CurrencyData.LevelNowVisual < item.neededLvl;

            splashImg.sprite = item.splash;
            countTxt.text = item.CountStr;
            levelNeededTxt.text = item.neededLvl.ToString();
            priceTxt.text = item.price.ToString();
            // Resets scale and check mark, so a reused card starts out unselected whatever state
            // it was left in.
            transform.localScale = Vector3.one;
            checkImg.enabled = false;
            name.text = item.persianName;

            counterPannel.SetActive(!locked);
            lockPannel.SetActive(locked);
        }

        public void Set(DatabaseManager.ColleagueClass.ItemClass item, UnityEngine.Events.UnityAction buyAction)
        {
            Set(item);
            // Uses btn from Awake, so this overload needs the component to have woken first.
            btn.SetListener(buyAction);
        }

        public void Active()
        {
            transform.ScaleToLerp(Vector3.one * MonoBehaviourUI<ColleaguePage>.Instance.ScaleActiveSize, MonoBehaviourUI<ColleaguePage>.Instance.ScaleActiveDuration);
            checkImg.enabled = true;
        }

        public void Deactive()
        {
            transform.ScaleToLerp(Vector3.one, MonoBehaviourUI<ColleaguePage>.Instance.ScaleActiveDuration);
            checkImg.enabled = false;
        }
    }
}
