/*
 * Chooses a quality level by device model. It returns the quality of the first matching override
 * when that entry is enabled, and defaultQuality otherwise.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.Rendering;

[Serializable]
[CreateAssetMenu(fileName = "GameQualityData", menuName = "Data/GameQualityData", order = 0)]
public class GameQualityData : ScriptableObject
{
	[Serializable]
	public enum QualityCustomType
	{
		/// <summary>
		/// These int values are passed straight to QualitySettings, so they must be valid quality
		/// level indices in the project.
		/// </summary>
		Low = 6,
		Medium = 7,
		High = 8,
	}

	[Serializable]
	public class Entry
	{
		public string name = "Device";
		public string deviceModel = "Device";

		public QualityCustomType quality = QualityCustomType.High;
		public bool enabled = true;
	}

	public string reference; //just a reference for the editor/dev

	public QualityCustomType defaultQuality = QualityCustomType.Medium;

	public List<Entry> qualityOverrides;
	
	public int GetQualityLevel()
	{
		// Only the first entry with an exactly equal model is considered. If that entry is
		// disabled, the result is the default, not a later match.
		Entry entry = qualityOverrides.Find(ey => ey.deviceModel.Equals(SystemInfo.deviceModel));		   

		if (entry != null && entry.enabled)
		{
			return (int)entry.quality;
		}

		return (int)defaultQuality;
	}
}
