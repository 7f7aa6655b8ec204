using UnityEngine;

/// <summary>
/// Info box of a tutorial stage pointing at a detail of the table: its title and text, in the
/// entry's colour. A simple entry has no title.
/// </summary>
public class TutorialDetailTarget : MonoBehaviour
{
	public Gfx2DMesh_Text title;
	public Gfx2DMesh_Text text;

	public void Setup(TutorialBattle.DetailEntry detailEntry)
	{
		if (title != null)
		{
			bool hasTitle = detailEntry.entryType == TutorialBattle.EntryType.DETAILED && !string.IsNullOrEmpty(detailEntry.title);
			title.gameObject.SetActive(hasTitle);
			if (hasTitle)
			{
				title.SetText(detailEntry.title);
				title.SetColor(detailEntry.color);
			}
		}
		if (text != null)
		{
			text.SetText(detailEntry.text);
		}
	}
}
