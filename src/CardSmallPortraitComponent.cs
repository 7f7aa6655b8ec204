/*
 * Holds one sprite reference for a card's small portrait.
 */
using UnityEngine;

public class CardSmallPortraitComponent : MonoBehaviour {
	public Sprite smallPortraitSprite;
}
