using UnityEngine;

public partial class ConnectionWidget
{
	/// <summary>
	/// Shows one of the tooltip texts in the notification widget, each once before any repeats;
	/// onTextAnimFinished runs when its animation ends.
	/// </summary>
	public void ShowTextTooltip()
	{
		if (tooltipAsset == null || tooltipAsset.texts.Count == 0)
		{
			return;
		}
		if (showedTextsIdx.Count >= tooltipAsset.texts.Count)
		{
			showedTextsIdx.Clear();
		}
		int idx;
		do
		{
			idx = Random.Range(0, tooltipAsset.texts.Count);
		}
		while (showedTextsIdx.Contains(idx));
		showedTextsIdx.Add(idx);
		// A tip left from an earlier wait goes, so this wait shows the one picked.
		notificationWidget.Reset();
		notificationWidget.SetNotificationFinishedCallback(onTextAnimFinished);
		notificationWidget.PushMenuMessage(tooltipAsset.texts[idx]);
	}
}
