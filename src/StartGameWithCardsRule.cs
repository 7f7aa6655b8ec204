using UnityEngine;

/// <summary>
/// Cards a side starts the game with, in hand and in play (SideLogic.AddInitialCards).
/// </summary>
[CreateAssetMenu(fileName = "StartGameWithCardsRule", menuName = "CardGame/Rules/StartGameWithCardsRule")]
public class StartGameWithCardsRule : RuleBase
{
	public CardAsset[] cardsInHandArray;
	public CardAsset[] cardsInPlayArray;
}
