/*
 * Forwards OnInit and OnPostInit to the IManager on this GameObject's GenericComponent, found once
 * in Awake. Without one, both calls do nothing.
 */
using UnityEngine;

public class ManagerComponent : MonoBehaviour
{
    public int priority;
    private IManager m_iManager;

    private void Awake() {
        GenericComponent genericComponent = gameObject.GetComponent<GenericComponent>();
        if (genericComponent != null) {
            m_iManager = genericComponent as IManager;
        }
    }

    public void OnInit() {
        if (m_iManager != null) {
            m_iManager.OnInit();
        }
    }

    public void OnPostInit() {
        if (m_iManager != null) {
            m_iManager.OnPostInit();
        }
    }
}
