/// <summary>
/// Data a window is opened with. Each window defines its own subclass.
/// </summary>
public class Gfx2DWindowContext
{
}
