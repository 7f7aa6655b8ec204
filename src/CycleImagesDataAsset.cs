using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The loading images shown while bundles download, with their hints, and where the cycle stands.
/// The asset enabled last is Instance.
/// </summary>
[CreateAssetMenu(fileName = "CycleImagesDataAsset", menuName = "CardGame/CycleImagesDataAsset", order = 0)]
public class CycleImagesDataAsset : ScriptableObject
{
	public List<DownloadingImageElem> listImagesElem = new List<DownloadingImageElem>();

	/// <summary>
	/// Seconds each hint stays.
	/// </summary>
	public float imageTime = 5f;

	[System.NonSerialized]
	public float currentImageTime;

	[System.NonSerialized]
	public int imageIdx;

	[System.NonSerialized]
	public int textIdx;

	private static CycleImagesDataAsset ms_instance;
	public static CycleImagesDataAsset Instance { get { return ms_instance; } }

	private void OnEnable()
	{
		ms_instance = this;
		this.currentImageTime = this.imageTime;
	}
}
