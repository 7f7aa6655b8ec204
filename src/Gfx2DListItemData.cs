/// <summary>
/// Per-item data: a selected flag and an index defaulting to -1.
/// </summary>
public class Gfx2DListItemData
{
	public bool selected;
	public int itemIndex = -1;
}
