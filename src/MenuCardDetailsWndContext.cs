/// <summary>
/// The card the details window shows; showInventoryDetails adds the copies and upgrade state.
/// </summary>
public class MenuCardDetailsWndContext : Gfx2DWindowContext
{
	public UICardInstance card;

	public bool showInventoryDetails;
}
