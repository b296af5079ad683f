using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace PolicePatrol2.UI
{
    /// <summary>
    /// The popup that offers a list (profile city, gender, age): one button per item, made from
    /// itemPrefab; a click closes the popup and hands the item's index to the caller.
    /// </summary>
    public class PopUpListController : MonoBehaviourMinimalUI<PopUpListController>
    {
        [System.Serializable]
        public class DesignClass
        {
            public string title;
            public string[] items;
        }

        [SerializeField]
        Text titleTxt;
        /// <summary>
        /// A button with a Text child, inactive, copied for each item.
        /// </summary>
        [SerializeField]
        Button itemPrefab;
        [SerializeField]
        Transform content;
        [SerializeField]
        Button cancelBtn;

        readonly List<Button> itemButtons = new List<Button>();

        protected override void Awake()
        {
            base.Awake();
            cancelBtn.onClick.AddListener(Hide);
        }

        public void Show(DesignClass design, UnityAction<int> onSelect)
        {
            titleTxt.text = design.title;
            foreach (Button old in itemButtons)
            {
                Destroy(old.gameObject);
            }
            itemButtons.Clear();
            for (int i = 0; i < design.items.Length; i++)
            {
                int index = i;
                Button button = Instantiate(itemPrefab, content);
                button.name = design.items[i];
                button.gameObject.SetActive(true);
                Text label = button.GetComponentInChildren<Text>();
                if (label)
                {
                    label.text = design.items[i];
                }
                button.onClick.AddListener(() =>
                {
                    Hide();
                    onSelect(index);
                });
                itemButtons.Add(button);
            }
            Show();
        }
    }
}
