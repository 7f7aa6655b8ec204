using UnityEngine;

/// <summary>
/// UI card instance.
/// </summary>
[System.Serializable]
public class UICardInstance : UIIdentifiable
{
	/// <summary>
	/// The asset. Dynamic Data - must keep this to access card status card at runtime.
	/// </summary>
	public	CardAsset	asset;

	/// <summary>
	/// The nb of copies.
	/// </summary>
	private int	nbOfCopies;

	/// <summary>
	/// The deck limitation. use -1 for no limit.
	/// </summary>
	public int deckLimitation = -1;

	public UICardInstance()
	{
		// New instances count one copy, not zero.
		this.nbOfCopies = 1;
	}

	public CardAsset Asset { get { return this.asset; } }

	public int NbOfCopies { get { return this.nbOfCopies; } }

	/// <summary>
	/// Inits the card asset.
	/// </summary>
	/// <param name="_asset">_asset.</param>
	public void InitCardAsset(CardAsset	_asset)
	{
		this.asset = _asset;
	}

	/// <summary>
	/// Copies the card data.
	/// </summary>
	/// <param name="_cardInstance">Card instance.</param>
	public void CopyCardData(UICardInstance	_cardInstance)
	{
		InitCardAsset(_cardInstance.asset);
		// Copies the asset reference and the count. deckLimitation is not copied.
		this.nbOfCopies = _cardInstance.nbOfCopies;
	}

	public void IncrementNbOfCopies()
	{
		this.nbOfCopies++;
	}

	public void DecrementNbOfCopies()
	{
		this.nbOfCopies--;
	}

	public string GetID()
	{
		// The ID is the asset's object name, so InitCardAsset must have been called first.
		return this.asset.name;
	}
}
