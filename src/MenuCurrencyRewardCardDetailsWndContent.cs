/*
 * Popup showing a currency reward. It displays the count and, when the inventory has a product
 * with a UI prefab for the reward's id, places an instance of that prefab under the holder. The
 * reward is taken from the context in OnOpenComplete. Closing, by button or back key, re-enables
 * tutorials, closes the window and then calls onDismiss.
 */
using MelmeVio.Data;
using MelmeVio.User;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuCurrencyRewardCardDetailsWndContext : Gfx2DWindowContext
{
    public Reward reward = null;
    public System.Action onDismiss;
}
public class MenuCurrencyRewardCardDetailsWndContent : MenuWindowContent
{
    public Gfx2DMesh_Text currencyRewardPopupCountText;
    public GameObject currencyRewardPopupCardHolder;

    Reward reward;

    public override void OnOpenComplete()
    {
        MenuCurrencyRewardCardDetailsWndContext context = GetContext<MenuCurrencyRewardCardDetailsWndContext>();
        reward = context.reward;
        SetupUI();
    }

    public override void OnKeyBackPressed()
    {
        OnCloseAction();
    }

    public void SetupUI()
    {
        // For example, a count of 50 shows as "X 50".
        currencyRewardPopupCountText.SetText("X " + reward.count);

        ProductAsset productAsset = User.Instance.GetInventory.currency_inventory.GetProductForItemId(reward.referenceId);
        // No prefab is shown when there is no product, no prefab resource, or Acquire returns
        // null.
        if (productAsset != null && productAsset.uiPrefabRes != null)
        {
            GameObject currencyPrefab = productAsset.uiPrefabRes.Acquire();
            if (currencyPrefab != null)
            {
                GameObject cardFullHolder = GameObject.Instantiate(currencyPrefab, currencyRewardPopupCardHolder.transform);
                cardFullHolder.GetComponent<Gfx2DRect>().RefreshLayout();
            }
        }
    }

    public void OnCloseAction()
    {
        TutorialManager.canActivateTutorial = true;
        // The context is fetched before closing. onDismiss is invoked without a null check, so
        // openers have to set it.
        MenuCurrencyRewardCardDetailsWndContext context = GetContext<MenuCurrencyRewardCardDetailsWndContext>();
        WindowManager.Instance.CloseWindow(true);
        context.onDismiss.Invoke();
    }
}
