/*
 * Holds inspector events for the upgrade button's states and its click; MenuCardUpgradeWndContent
 * invokes them. OnUpgradeBtnVisible forwards to onUpgradeBtnVisible.
 */
using UnityEngine.Events;

using UnityEngine;

public class UpgradeButtonAnimHandler : MonoBehaviour
{
    public UnityEvent upgradePossible;
    public UnityEvent upgradeNoCards;
    public UnityEvent upgradeNoCurrency;
	public UnityEvent upgradeMaxLevelReached;

	public UnityEvent onUpgradeBtnVisible;
    public UnityEvent onUpgradeBtnClicked;

    public void OnUpgradeBtnVisible()
    {
        onUpgradeBtnVisible.Invoke();
    }
}
