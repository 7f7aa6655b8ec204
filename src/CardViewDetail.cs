/// <summary>
/// Full-size view of a card (details, collection, rewards): allies also show their fear and
/// morale.
/// </summary>
[System.Serializable]
public class CardViewDetail : CardView
{
	public Gfx2DMesh_Text allyFearCost;
	public Gfx2DMesh_Text allyMoralCost;

	public override void Refresh()
	{
		base.Refresh();

		CardAllyAsset allyAsset = cardAsset as CardAllyAsset;
		if (allyFearCost != null)
			allyFearCost.gameObject.SetActive(allyAsset != null);
		if (allyMoralCost != null)
			allyMoralCost.gameObject.SetActive(allyAsset != null);
		if (allyAsset == null)
			return;

		// A card in play shows its current values, any other its asset's.
		AttributeInstance attack = cardInst == null ? null : cardInst.FindAttribute(AttType.ATTACK);
		AttributeInstance health = cardInst == null ? null : cardInst.FindAttribute(AttType.HEALTH);
		if (allyFearCost != null)
			allyFearCost.SetText(attack == null ? allyAsset.fearMax.ToString() : attack.Value.ToString());
		if (allyMoralCost != null)
			allyMoralCost.SetText(health == null ? allyAsset.moralMax.ToString() : health.Value.ToString());
	}
}
