/*
 * Serializable asset, created from the asset menu, that only holds prefab lists grouped by
 * category, with no behaviour of its own.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "ResourceProxyAsset", menuName = "ResourceProxyAsset", order = 0)]
public class ResourceProxyAsset : ScriptableObject
{
	public List<GameObject> prefabs;
	public List<GameObject> prefabsHeroes;
	public List<GameObject> prefabsHeroeBackgrounds;
	public List<GameObject> prefabsHeroesAbilities;
	public List<GameObject> prefabsSelectDecksHeroes;
	public List<GameObject> prefabsMenus;
	public List<GameObject> prefabsScenarioBattles;
	public List<GameObject> prefabsGeneric;
	public List<GameObject> prefabsDecks;

    public List<GameObject> prefabsSagaChaptersBackgrounds;

	/// <summary>
	/// This list holds ProductAsset objects, not GameObjects, and is kept apart from
	/// prefabsProductAssets.
	/// </summary>
	public List<ProductAsset> productAssetProducts;
    public List<GameObject> prefabsProductAssets;

	public List<GameObject> prefabsDecksCollectionIcons;
	public List<GameObject> prefabsDialoguesBackgrounds;

	public List<GameObject> prefabsSagaBattlesIcon;

	public List<GameObject> prefabsStoryAudio;
    public List<GameObject> prefabsProductBonus;
    public List<GameObject> prefabsDailyLoginSmallItems;
    public List<GameObject> prefabsLoadingImages; 
	public List<GameObject> prefabsClassMusic;
}
