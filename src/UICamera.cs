using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The camera the menus and the battle are drawn with. It holds the UI parent, the black fade and
/// the loading screen, and leads from loading to the first screen.
/// </summary>
public class UICamera : MonoBehaviour
{
	public Gfx2DRect uiParent;

	public Gfx2DRect uiCanvasToShake;

	public Camera loadingScreenCamera;

	public FadeToBlack fadeToBlack;

	/// <summary>
	/// The loading or splash screen, hidden once loading ends.
	/// </summary>
	public GameObject loadingScreen;

	/// <summary>
	/// Opened after loading while the tutorial battles are not all done.
	/// </summary>
	public string tutorialIntroWindowId = "tutorialIntroMenu";

	private static UICamera ms_instance;

	public static UICamera Instance
	{
		get
		{
			return ms_instance;
		}
	}

	private void Awake()
	{
		ms_instance = this;
	}

	private void OnDestroy()
	{
		if (ms_instance == this)
		{
			ms_instance = null;
		}
	}

	/// <summary>
	/// Fades out, hides the loading screen, opens the tutorial intro while tutorials remain or the
	/// saga menu otherwise, runs onLoadingEnded and fades back in.
	/// </summary>
	public IEnumerator EndLoading(UnityAction onLoadingEnded)
	{
		this.fadeToBlack.StartFade();
		while (this.fadeToBlack.isAnimating)
		{
			yield return null;
		}
		if (this.loadingScreen != null)
		{
			this.loadingScreen.SetActive(false);
		}
		if (SystemSettings.EnableServerPart && !TutorialManager.Instance.IsTutorialCompleted())
		{
			WindowManager.Instance.CloseAllWindows();
			WindowManager.Instance.OpenWindow(this.tutorialIntroWindowId, true, null);
		}
		else
		{
			WindowManager.Instance.OpenSagaBattlesMenuAsync();
		}
		if (onLoadingEnded != null)
		{
			onLoadingEnded();
		}
		this.fadeToBlack.StartUnfade();
	}

	/// <summary>
	/// Starts the first tutorial battle not yet done, closing the menus once the battle may start;
	/// LevelManager fades back in.
	/// </summary>
	public void EnterTutorialFlow()
	{
		ScenarioManager.Instance.SelectedBattle = TutorialManager.Instance.GetFirstUncompletedTutorial();
		LevelManager.Instance.GameType = CardGameType.TUTORIAL;
		this.fadeToBlack.StartFade();
		LevelManager.MakeRequestStartBattle(delegate
		{
			WindowManager.Instance.CloseAllWindows();
			LevelManager.Instance.EnterGame();
		});
	}
}
