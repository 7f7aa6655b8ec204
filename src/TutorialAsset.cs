/*
 * Editor-created asset grouping the tutorial battles with their card metadata and a popup fade-in
 * X offset limited to 0–200.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "TutorialAsset", menuName = "CardGame/Meta/TutorialAsset", order = 0)]
public class TutorialAsset : ScriptableObject
{
	public CardMetaAsset cardMetaData;
	public List<TutorialBattle> tutorialBattles;
	[Range(0f, 200f)]
	public float tutorialPopupsFadeInOffsetX = 100f;
}
