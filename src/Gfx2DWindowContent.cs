using UnityEngine;

/// <summary>
/// Base of a window's content. WindowManager creates it, calls OnOpen and then OnOpenComplete,
/// sends it the back key while it is on top, and calls OnClose before destroying it.
/// </summary>
[RequireComponent(typeof(Gfx2DRect))]
public class Gfx2DWindowContent : Gfx2DComponent
{
	public virtual void OnOpen()
	{
	}

	public virtual void OnOpenComplete()
	{
	}

	public virtual void OnClose()
	{
	}

	/// <summary>
	/// Called every frame while the window shows; windows that poll override it.
	/// </summary>
	public virtual void Update()
	{
	}

	public virtual void OnKeyBackPressed()
	{
		WindowManager.Instance.CloseWindow();
	}

	/// <summary>
	/// The context this window was opened with, or null when there is none of type T.
	/// </summary>
	public T GetContext<T>() where T : Gfx2DWindowContext
	{
		Gfx2DWindowContextHolder holder = base.GetComponent<Gfx2DWindowContextHolder>();
		return (holder == null) ? null : (holder.context as T);
	}
}
