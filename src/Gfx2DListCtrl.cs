/// <summary>
/// The scrolling list; Gfx2DListCtrlCustom holds all of it.
/// </summary>
public class Gfx2DListCtrl : Gfx2DListCtrlCustom
{
}
