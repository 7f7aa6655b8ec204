using UnityEngine;

/// <summary>
/// The name of a card's class.
/// </summary>
public class CardViewClassName : MonoBehaviour
{
	public Gfx2DMesh_Text classNameText;

	public void SetClassName(CardAsset card)
	{
		this.classNameText.SetText(card.cardClass.LocalizedName());
	}
}
