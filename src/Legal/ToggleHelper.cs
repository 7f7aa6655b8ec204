/*
 * Forwards a toggle change to one of two inspector events, picking checkEvent or uncheckEvent from
 * the sibling Toggle's current isOn state.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Legal
{
    public class ToggleHelper : MonoBehaviour
    {
        public UnityEvent checkEvent;
        public UnityEvent uncheckEvent;

        public void OnToggle()
        {
            if (GetComponent<Toggle>().isOn)
            {
                checkEvent.Invoke();
            }
            else
            {
                uncheckEvent.Invoke();
            }
        }
    }
}
