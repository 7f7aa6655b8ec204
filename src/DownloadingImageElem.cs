using System.Collections.Generic;

/// <summary>
/// One loading image and the hints shown with it.
/// </summary>
[System.Serializable]
public class DownloadingImageElem
{
	public Resource loadingImage = new Resource();

	public List<string> hintText = new List<string>();
}
