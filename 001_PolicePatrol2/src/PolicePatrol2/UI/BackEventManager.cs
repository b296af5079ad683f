using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace PolicePatrol2.UI
{
    /// <summary>
    /// The back stack. Pages push the action that undoes what they opened; Back runs the last one.
    /// The device back key (Escape) is Back while allowBack is on and no popup is open.
    /// </summary>
    public class BackEventManager : MonoBehaviourSinglton<BackEventManager>
    {
        /// <summary>
        /// Whether the back key works; the quiz turns it off.
        /// </summary>
        public bool allowBack = true;

        readonly List<UnityAction> actions = new List<UnityAction>();

        public void AddAction(UnityAction action)
        {
            actions.Add(action);
        }

        /// <summary>
        /// Removes the last action and runs it. Nothing happens when the stack is empty.
        /// </summary>
        public void ApplyBack()
        {
            if (actions.Count == 0)
            {
                return;
            }
            UnityAction action = actions[actions.Count - 1];
            actions.RemoveAt(actions.Count - 1);
            action();
        }

        public void RemoveLastAction()
        {
            if (actions.Count > 0)
            {
                actions.RemoveAt(actions.Count - 1);
            }
        }

        public void ClearActions()
        {
            actions.Clear();
        }

        // LateUpdate, so a page's own Escape handling in Update (the main menu's exit question)
        // sees the key before Back changes the page.
        void LateUpdate()
        {
            if (allowBack && Input.GetKeyDown(KeyCode.Escape) && !PopUpController.isOpen)
            {
                ApplyBack();
            }
        }
    }
}
