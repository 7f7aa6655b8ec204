using MelmeVio.User;

/// <summary>
/// A fighter's name, class and deck beside the battle button.
/// </summary>
[UnityEngine.RequireComponent(typeof(Gfx2DRect))]
public class PVPCharacterDetails : Gfx2DComponent
{
	public enum PVPCharacterType
	{
		PLAYER,
		ENEMY
	}

	public Gfx2DMesh_Text nameText;

	public Gfx2DMesh_Text classText;

	public Gfx2DMesh_Text deckNameText;

	/// <summary>
	/// The player is shown by the player's name, an enemy by its character's.
	/// </summary>
	public void Setup(CharacterAsset character, PVPCharacterDetails.PVPCharacterType type)
	{
		this.nameText.SetText((type == PVPCharacterType.PLAYER) ? User.Instance.Name : character.displayName);
		this.classText.SetText(character.cardClass.LocalizedName());
		base.Rect2D.RefreshLayout();
	}

	public void UpdateDeckInfo(Deck deck)
	{
		this.deckNameText.SetText(deck.deckName);
	}
}
