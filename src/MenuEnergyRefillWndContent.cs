using MelmeVio;
using MelmeVio.UI;

/// <summary>
/// The energy refill popup ("energyRefillPopup", MenuEnergyRefillContext): shows what a full bar
/// costs; its refill button buys one on the server, closes the popup and runs
/// onEnergyRefillComplete.
/// </summary>
public class MenuEnergyRefillWndContent : MenuWindowContent
{
    public UICost refillCost;

    public override void OnOpen()
    {
        base.OnOpen();
        refillCost.Init((Reward)SystemSettings.Instance.EnergyRefillCost);
    }

    public void OnBtnRefill()
    {
        MenuEnergyRefillContext context = GetContext<MenuEnergyRefillContext>();
        UserEnergyManager.Instance.RequestRefillEnergy(delegate
        {
            WindowManager.Instance.CloseWindow();
            context.onEnergyRefillComplete.Invoke();
        });
    }
}
