/*
 * Runs a timed slideshow whose position lives in the shared CycleImagesDataAsset singleton. Update
 * counts currentImageTime down, and when it runs out it reloads the timer from imageTime and calls
 * GoToNextImage. Each image entry holds several hint texts, and textIdx steps through them;
 * imageIdx advances only when textIdx reaches the hint count, wrapping to zero after the last
 * entry. SetImage copies the acquired loading image's material and sprite onto imageSprite and
 * shows the current hint.
 */
using UnityEngine;
using UnityEngine.Events;

public class AssetBundleCycleImages : Gfx2DComponent
{
    public Material defaultImageMaterial;
    public Sprite defaultImageSprite;
    public Gfx2DMesh_Sprite imageSprite;
    public Gfx2DMesh_Text hintMiddleBottom;

    public UnityEvent showNextImage;
    
    Color black = new Color(0,0,0,255);

	public CycleImagesDataAsset cycleImagesDataAsset;

	[Header("Pad Collector")]
	public PadCollectorComponent padCollector;

	public void Start()
	{
		if (padCollector != null)
		{
			padCollector.Apply();
			padCollector.Rect2D.RefreshLayout();
		}
	}

	public void StartAnimation()
	{
		// Passing false shows the current hint without advancing textIdx, so the first timed step
		// shows that same hint index again before moving on.
		this.SetImage(false);
	}

	public void ResetImageToDefault()
	{
		imageSprite.SetColor(black);
        imageSprite.SetMaterial(defaultImageMaterial);
		imageSprite.SetSprite(defaultImageSprite);
		hintMiddleBottom.SetText(string.Empty);
		Resources.UnloadUnusedAssets();
	}

	void Update()
	{
		// Cycling runs only while currentImageTime is positive; at zero or below nothing advances
		// until another caller sets it.
		if (CycleImagesDataAsset.Instance.currentImageTime > 0)
		{
			CycleImagesDataAsset.Instance.currentImageTime -= Time.deltaTime;
			if (CycleImagesDataAsset.Instance.currentImageTime <= 0)
			{
				CycleImagesDataAsset.Instance.currentImageTime = CycleImagesDataAsset.Instance.imageTime;
				this.GoToNextImage();
			}
		}
	}

	void GoToNextImage()
	{
		// Example with two hints: showing hints 0 and 1 leaves textIdx at 2, so the third expiry
		// moves to the next image and restarts at hint 0.
		if (CycleImagesDataAsset.Instance.listImagesElem[CycleImagesDataAsset.Instance.imageIdx].hintText.Count == CycleImagesDataAsset.Instance.textIdx)
		{
			CycleImagesDataAsset.Instance.textIdx = 0;
			if (CycleImagesDataAsset.Instance.imageIdx < CycleImagesDataAsset.Instance.listImagesElem.Count - 1)
				CycleImagesDataAsset.Instance.imageIdx++;
			else
				CycleImagesDataAsset.Instance.imageIdx = 0;
		}

		this.SetImage(true);
	}

	void SetImage(bool nextImage)
	{
		if (nextImage && CycleImagesDataAsset.Instance.listImagesElem[CycleImagesDataAsset.Instance.imageIdx].hintText.Count == CycleImagesDataAsset.Instance.textIdx)
			CycleImagesDataAsset.Instance.textIdx = 0;
		DownloadingImageElem elem = CycleImagesDataAsset.Instance.listImagesElem[CycleImagesDataAsset.Instance.imageIdx];
		GameObject goImageLoading = elem.loadingImage.Acquire();
        Util.Assert(goImageLoading != null);
        if (goImageLoading != null)
		{
			Gfx2DMesh_Sprite spriteComp = goImageLoading.GetComponent<Gfx2DMesh_Sprite>();
            Util.Assert(spriteComp != null);
			if (spriteComp != null)
			{
				imageSprite.SetMaterial(spriteComp.material);
				imageSprite.SetSprite(spriteComp.GetSprite());
				imageSprite.Rect2D.RefreshLayout();
			}
		}
		
		Resources.UnloadUnusedAssets();
		hintMiddleBottom.SetText(elem.hintText[CycleImagesDataAsset.Instance.textIdx]);

		if (nextImage)
			CycleImagesDataAsset.Instance.textIdx++;
	}
    
	void OnDestroy()
	{
		//loop through listImagesElem and release all assets
		foreach(DownloadingImageElem t in CycleImagesDataAsset.Instance.listImagesElem)
		{
			t.loadingImage.Release(false);
		}
		Resources.UnloadUnusedAssets();
	}
}
