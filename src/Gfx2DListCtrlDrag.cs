/// <summary>
/// The drag list with the mask rect its content scrolls in.
/// </summary>
public class Gfx2DListCtrlDrag : Gfx2DListCtrlLiteDrag
{
	public Gfx2DRect maskRect;
}
