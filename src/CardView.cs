using UnityEngine;

/// <summary>
/// One way of drawing a card (in hand, on the table, turned, in details). CardViewSelector picks
/// the view for the card's place and forwards the card's changes to it.
/// </summary>
[System.Serializable]
public class CardView : Gfx2DComponent
{
	public Gfx2DMesh_Sprite cardImage;
	public Gfx2DRect cardTypeShape;
	public Gfx2DMesh_Text cardName;
	public Gfx2DMesh_Text manaCost;
	public Gfx2DMesh_Text cardDescription;
	/// <summary>
	/// Shown while the card can be played by the side whose turn it is.
	/// </summary>
	public Gfx2DRect playableHighlight;
	public AudioClipComponent playSfx;

	public Color colorBuffed = Color.green;
	public Color colorDamaged = Color.red;
	public Color colorNormal = Color.white;

	[System.NonSerialized] public CardListItem cardListItem;
	[System.NonSerialized] public CardInstance cardInst;
	[System.NonSerialized] public CardAsset cardAsset;
	[System.NonSerialized] public EntityListItemData.OwnerType ownerType;

	public virtual void Setup(CardListItem cardListItem_, CardInstance cardInst_, CardAsset cardAsset_, EntityListItemData.OwnerType ownerType_)
	{
		cardListItem = cardListItem_;
		cardInst = cardInst_;
		cardAsset = cardAsset_;
		ownerType = ownerType_;
	}

	public virtual void Refresh()
	{
		if (cardAsset == null)
			return;

		if (cardName != null)
			cardName.SetText(cardAsset.displayName);
		if (manaCost != null)
			manaCost.SetText(cardAsset.cost.ToString());
		if (cardDescription != null)
			cardDescription.SetText(cardAsset.GetDescription(cardInst));
	}

	/// <summary>
	/// Only a card of the side whose turn it is, still in its hand, can show as playable.
	/// </summary>
	public virtual void RefreshHighlight()
	{
		if (playableHighlight == null)
			return;

		bool playable = cardInst != null
			&& cardInst.sideLogic != null
			&& ownerType == EntityListItemData.OwnerType.HAND
			&& CardGameLogic.Instance.IsCurrent(cardInst.sideLogic)
			&& cardInst.sideLogic.CanPlayCard(cardInst) == SideLogic.PlayCardStatus.OK;
		playableHighlight.gameObject.SetActive(playable);
	}

	public virtual void OnEntityChanged()
	{
		Refresh();
	}

	public virtual void OnAttributeChanged(AttributeInstance attrib, int delta, int oldValue, ModificationType modType)
	{
	}

	protected virtual void OnDestroy()
	{
	}

	/// <summary>
	/// The rect effects of this card start from.
	/// </summary>
	public virtual Gfx2DRect GetFXSource()
	{
		return Rect2D;
	}

	/// <summary>
	/// Above its maximum an attribute shows as buffed, below it as damaged.
	/// </summary>
	public Color GetColorForEffect(AttributeInstance attInst)
	{
		if (attInst == null || attInst.Value == attInst.MaxValue)
			return colorNormal;
		return attInst.Value > attInst.MaxValue ? colorBuffed : colorDamaged;
	}

	public void PlaySfx()
	{
		if (playSfx != null)
			playSfx.Play();
	}
}
