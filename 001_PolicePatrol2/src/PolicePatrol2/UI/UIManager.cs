using UnityEngine;

namespace PolicePatrol2.UI
{
    /// <summary>
    /// Switches pages by PagesEnum. The page for a value is the scene's MonoBehaviourUI whose page
    /// field holds it; a value with no such page only logs a warning.
    /// </summary>
    public static class UIManager
    {
        /// <summary>
        /// The page the player is on. ChangePage sets it; the HUD's settings set it directly.
        /// </summary>
        public static PagesEnum CurrentPage { get; set; }

        /// <summary>
        /// The page the last ChangePage opened. A direct CurrentPage assignment leaves it as is.
        /// </summary>
        public static PagesEnum LastPage { get; private set; }

        /// <summary>
        /// Hides every shown page except popups and the new page, then shows the new page unless it
        /// is already shown (a page may call this from its own Show).
        /// </summary>
        public static PagesEnum ChangePage
        {
            set
            {
                CurrentPage = value;
                LastPage = value;
                MonoBehaviourUI target = null;
                foreach (MonoBehaviourUI page in Object.FindObjectsOfType<MonoBehaviourUI>(true))
                {
                    if (page.page == value && target == null)
                    {
                        target = page;
                    }
                    else if (page.show && !page.popup)
                    {
                        page.Hide();
                    }
                }
                if (target == null)
                {
                    Debug.LogWarning("UIManager: no page for " + value);
                }
                else if (!target.show)
                {
                    target.Show();
                }
            }
        }

        /// <summary>
        /// Hides the page of this value, if it is shown.
        /// </summary>
        public static PagesEnum ClosePage
        {
            set
            {
                MonoBehaviourUI page = Find(value);
                if (page != null && page.show)
                {
                    page.Hide();
                }
            }
        }

        /// <summary>
        /// Shows the page of this value without hiding any other page or changing CurrentPage.
        /// </summary>
        public static PagesEnum OpenPageJust
        {
            set
            {
                MonoBehaviourUI page = Find(value);
                if (page == null)
                {
                    Debug.LogWarning("UIManager: no page for " + value);
                }
                else if (!page.show)
                {
                    page.Show();
                }
            }
        }

        static MonoBehaviourUI Find(PagesEnum value)
        {
            foreach (MonoBehaviourUI page in Object.FindObjectsOfType<MonoBehaviourUI>(true))
            {
                if (page.page == value)
                {
                    return page;
                }
            }
            return null;
        }
    }
}
