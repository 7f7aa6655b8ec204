using UnityEngine;

/// <summary>
/// The selection frame around a card: its colours come from the game asset's entry for the
/// selection context (playable, target, mulligan keep or discard, rarity...).
/// </summary>
public class CardViewColorSelection : MonoBehaviour
{
	public Gfx2DMesh_Gradient primaryGradient;
	public Gfx2DMesh_Gradient secondaryGradient;

	[System.NonSerialized] public SelectionContextId contextId = SelectionContextId.NONE;

	/// <summary>
	/// Without a game asset, the battle's one is used. A context without an entry keeps the
	/// current colours.
	/// </summary>
	public void SetColor(SelectionContextId selCtxId, CardGameAsset cardGameAsset = null)
	{
		contextId = selCtxId;
		if (cardGameAsset == null)
			cardGameAsset = CardGameLogic.Instance.CardGameAsset;

		CardGameAsset.ColorSelectEntry entry = cardGameAsset.GetSelectionConfigEntry(selCtxId);
		if (entry == null)
			return;

		SetGradient(primaryGradient, entry.primaryMainColorA, entry.primaryMainColorB);
		SetGradient(secondaryGradient, entry.secondaryMainColorA, entry.secondaryMainColorB);
	}

	static void SetGradient(Gfx2DMesh_Gradient gradient, Color colorA, Color colorB)
	{
		if (gradient == null)
			return;
		gradient.EffectGradient = new Gradient() {
			colorKeys = new GradientColorKey[] { new GradientColorKey(colorA, 0.0f), new GradientColorKey(colorB, 1.0f) }
		};
	}
}
