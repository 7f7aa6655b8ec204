/// <summary>
/// Opens the name entry window; launchType says what follows it.
/// </summary>
public class EnterNameWndContext : Gfx2DWindowContext
{
	public EnterNameWndContent.LaunchType launchType;
}
