using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Opens windows by id. Each id names a content template in windows; opening creates a copy of it
/// under windowsParent with its context, on top of the windows already open. Closing destroys the
/// top one. The first window is the bottom of the stack.
/// </summary>
public class WindowManager : MonoBehaviour
{
	[Serializable]
	public class WindowDef
	{
		public string id;
		public Gfx2DWindowContent content;
	}

	private class OpenedWindow
	{
		public string id;
		public Gfx2DWindowContent content;
		public bool hidesOthers;
	}

	public List<WindowManager.WindowDef> windows = new List<WindowManager.WindowDef>();

	public Gfx2DRect windowsParent;

	/// <summary>
	/// Each window sits this much nearer the camera than the one below it.
	/// </summary>
	public float windowDepthStep = 50f;

	public string sagaIntroWindowId = "sagaIntroVideoMenu";

	private List<WindowManager.OpenedWindow> m_stack = new List<WindowManager.OpenedWindow>();

	private static WindowManager ms_instance;

	public static WindowManager Instance
	{
		get
		{
			return ms_instance;
		}
	}

	private void Awake()
	{
		ms_instance = this;
		if (this.windowsParent == null)
		{
			this.windowsParent = base.GetComponent<Gfx2DRect>();
		}
	}

	private void OnDestroy()
	{
		if (ms_instance == this)
		{
			ms_instance = null;
		}
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && this.m_stack.Count > 0)
		{
			this.m_stack[this.m_stack.Count - 1].content.OnKeyBackPressed();
		}
	}

	/// <summary>
	/// bHideOthers: a full-screen window; the windows below are hidden until it closes.
	/// </summary>
	public void OpenWindow(string windowId, bool bHideOthers = false, Gfx2DWindowContext context = null)
	{
		WindowManager.WindowDef def = this.windows.Find((WindowManager.WindowDef w) => w.id == windowId);
		Util.Assert(def != null, "Window not found: " + windowId);
		if (def == null)
		{
			return;
		}
		Gfx2DWindowContent content = UnityEngine.Object.Instantiate<Gfx2DWindowContent>(def.content);
		content.gameObject.name = windowId;
		Gfx2DWindowContextHolder holder = content.GetComponent<Gfx2DWindowContextHolder>();
		if (holder == null)
		{
			holder = content.gameObject.AddComponent<Gfx2DWindowContextHolder>();
		}
		holder.context = context;
		Gfx2DRect rect = content.Rect2D;
		rect.SetParent(this.windowsParent);
		rect.size = this.windowsParent.size;
		rect.position = this.windowsParent.pivotedPosition + Vector2.Scale(rect.pivot, rect.size);
		rect.zOffset = -this.windowDepthStep * (this.m_stack.Count + 1);
		this.m_stack.Add(new WindowManager.OpenedWindow { id = windowId, content = content, hidesOthers = bHideOthers });
		this.UpdateVisibility();
		rect.RefreshLayout();
		content.OnOpen();
		content.OnOpenComplete();
	}

	public void CloseWindow()
	{
		this.CloseWindow(false);
	}

	/// <summary>
	/// Closes the top window. bResumePrevious: the window below, on top again, gets OnOpenComplete.
	/// </summary>
	public void CloseWindow(bool bResumePrevious)
	{
		if (this.m_stack.Count == 0)
		{
			return;
		}
		WindowManager.OpenedWindow top = this.m_stack[this.m_stack.Count - 1];
		this.m_stack.RemoveAt(this.m_stack.Count - 1);
		top.content.OnClose();
		top.content.gameObject.SetActive(false);
		Util.Destroy(top.content.gameObject);
		this.UpdateVisibility();
		if (bResumePrevious && this.m_stack.Count > 0)
		{
			this.m_stack[this.m_stack.Count - 1].content.OnOpenComplete();
		}
	}

	public void CloseAllWindows()
	{
		while (this.m_stack.Count > 0)
		{
			this.CloseWindow(false);
		}
	}

	public bool IsWindowIdFirst(string windowId)
	{
		return this.m_stack.Count > 0 && this.m_stack[0].id == windowId;
	}

	public string GetCurrentWindowId()
	{
		return (this.m_stack.Count == 0) ? null : this.m_stack[this.m_stack.Count - 1].id;
	}

	public void ShowGenericPopup(GenericPopupContext context)
	{
		this.OpenWindow("genericPopup", false, context);
	}

	/// <summary>
	/// A one-button popup with text; its button closes it, then runs onContinue.
	/// </summary>
	public void ShowContinuePopup(string text, UnityAction onContinue)
	{
		GenericPopupButton button = new GenericPopupButton("CONTINUE", delegate
		{
			this.CloseWindow();
			onContinue();
		});
		this.ShowGenericPopup(new GenericPopupContext(GenericPopupLayoutEnum.ONE_BUTTON, text, new List<GenericPopupButton> { button }, true));
	}

	/// <summary>
	/// On the next frame, once objects destroyed this frame are gone, closes every window and opens
	/// the saga battles menu, or the first time the saga intro video, which leads on to it.
	/// </summary>
	public void OpenSagaBattlesMenuAsync()
	{
		base.StartCoroutine(this.CoOpenMainWindow(LocalSettings.SagaIntroMovieShown ? "sagaBattlesMenu" : this.sagaIntroWindowId));
	}

	/// <summary>
	/// Fetches today's deals and the player's shop offers, then opens the shop as the only window.
	/// </summary>
	public void OpenShopMenuAsync()
	{
		RequestDailyDeals deals = new RequestDailyDeals(RequestManagerPlayer.Instance);
		deals.Init(RequestBase.MethodEnum.get);
		deals.SetCallbacks(delegate
		{
			MelmeVio.User.User.Instance.GetUserShopInventory(() => this.StartCoroutine(this.CoOpenMainWindow("shopMenu")), true);
		});
		RequestManagerPlayer.Instance.MakeRequest(deals);
	}

	private IEnumerator CoOpenMainWindow(string windowId)
	{
		yield return null;
		this.CloseAllWindows();
		this.OpenWindow(windowId, true, null);
	}

	/// <summary>
	/// Shows the windows from the top down to the first one that hides the others, and hides the
	/// rest.
	/// </summary>
	private void UpdateVisibility()
	{
		bool visible = true;
		for (int i = this.m_stack.Count - 1; i >= 0; i--)
		{
			this.m_stack[i].content.gameObject.SetActive(visible);
			if (this.m_stack[i].hidesOthers)
			{
				visible = false;
			}
		}
	}
}
