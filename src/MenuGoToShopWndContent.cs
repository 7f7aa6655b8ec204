/// <summary>
/// The go-to-shop popup ("goToShopMenu", MenuGoToShopContext): says what the player lacks (its
/// localized text id); its shop button opens the shop, back only closes it.
/// </summary>
public class MenuGoToShopWndContent : MenuWindowContent
{
    public Gfx2DMesh_Text messageText;

    public override void OnOpen()
    {
        base.OnOpen();
        messageText.SetText(LocalizedTextsManager.Instance.GetLocalizedText(GetContext<MenuGoToShopContext>().message));
    }

    public void OnGoToShopBtnPressed()
    {
        WindowManager.Instance.OpenShopMenuAsync();
    }
}
