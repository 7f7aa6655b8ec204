/// <summary>
/// Opens the go-to-shop popup with the message saying what is missing.
/// </summary>
public class MenuGoToShopContext : Gfx2DWindowContext
{
	public string message;

	public MenuGoToShopContext(string message_)
	{
		this.message = message_;
	}
}
