/*
 * Places a scroll bar and its bullet against a parent rect, and moves the bullet to match how far
 * content has scrolled inside a mask. On enable it fades in and starts a coroutine that waits for
 * the fade to end, then fades out. FadeIn and FadeOut both stop every coroutine, so a manual fade
 * cancels a pending automatic fade-out.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class Gfx2DListScrollBar : MonoBehaviour
{
	public enum ScrollBarType
	{
		Scroll_Bar_Vertical,
		Scroll_Bar_Horizontal
	};

	FadeObjectInOut fadeComponent;
	Gfx2DRect pos_rect;

	public Gfx2DRect scrollBarBullet;

	void OnEnable ()
	{
		fadeComponent = GetComponent<FadeObjectInOut>();
		
		pos_rect = GetComponent<Gfx2DRect>();

		FadeIn();
		// This must follow FadeIn, because FadeIn stops all coroutines and would cancel the wait
		// if it were started first.
		StartCoroutine("WaitForFadeInEnd");
	}

	void OnDisable()
	{
	}

	public void OnUpdateParentSize(ScrollBarType eType)
	{
		if(pos_rect != null && pos_rect.parentRect != null)
		{
			if(eType == ScrollBarType.Scroll_Bar_Horizontal)
			{
				// Horizontal bar: it matches the parent's width and sits at the parent's x, offset
				// along y by the parent's height.
				pos_rect.width = pos_rect.parentRect.width;
				
				float fx = pos_rect.parentRect.position.x;
				float fy = pos_rect.parentRect.position.y + pos_rect.parentRect.size.y; 
				
				pos_rect.position = new Vector2(fx, fy); 

				if(scrollBarBullet != null)
				{
					// The bullet starts at the bar's left x and at the vertical middle of the bar.
					scrollBarBullet.position = new Vector2(fx, pos_rect.position.y + pos_rect.size.y/2);
					scrollBarBullet.RefreshLayout();
				}

				pos_rect.RefreshLayout();
			}
			else
			{
				// Vertical bar: it matches the parent's height and sits at the parent's y, offset
				// along x by the parent's width.
				pos_rect.height = pos_rect.parentRect.height;

				float fx = pos_rect.parentRect.position.x + pos_rect.parentRect.size.x;
				float fy = pos_rect.parentRect.position.y;
				
				pos_rect.position = new Vector2(fx, fy); 

				if(scrollBarBullet != null)
				{
					// Every branch centres the bullet across the bar. The offset is (bar width −
					// bullet width) / 2: a bar 10 wide with a bullet 6 wide gives 2, and a bullet
					// 14 wide gives −2. Equal widths give 0.
					if(scrollBarBullet.size.x > pos_rect.size.x)
					{
						scrollBarBullet.position = new Vector2(pos_rect.position.x + (pos_rect.size.x-scrollBarBullet.size.x)/2, (float)fy);
					}
					else if(scrollBarBullet.size.x < pos_rect.size.x)
					{
						scrollBarBullet.position = new Vector2(pos_rect.position.x + (pos_rect.size.x-scrollBarBullet.size.x)/2, (float)fy);
					}
					else
					{
						scrollBarBullet.position = new Vector2(pos_rect.position.x, (float)fy);
					}

					scrollBarBullet.RefreshLayout();
				}

				pos_rect.RefreshLayout();
			}
		}
	}

	public void FadeIn()
	{
		StopAllCoroutines();

		if(fadeComponent != null)
		{
			fadeComponent.FadeIn();
		}
	}

	public void FadeOut()
	{
		StopAllCoroutines();

		if(fadeComponent != null)
		{
			fadeComponent.FadeOut();
		}
	}
	
	public void OnScroll(ScrollBarType type, Gfx2DRect content, Gfx2DRect mask)
	{
		if(type == ScrollBarType.Scroll_Bar_Horizontal)
		{
			if(scrollBarBullet != null)
			{
				// The scrolled fraction is the mask's offset into the content divided by the
				// scrollable extent. With content 1000 wide, a mask 200 wide and an offset of 400,
				// the fraction is 400 / 800 = 0.5. The ratio is only meaningful when the content
				// is larger than the mask along this axis.
				float fPercent = (mask.pivotedPosition.x-content.position.x)/(content.size.x-mask.size.x);
				// The bullet travels over the mask length minus its own size. With the numbers
				// above and a bullet 40 wide, it sits 0.5 × 160 = 80 past the mask's pivoted x.
				float fx = mask.pivotedPosition.x + fPercent*(mask.size.x-scrollBarBullet.size.x); 
				
				scrollBarBullet.position = new Vector2(fx, scrollBarBullet.position.y);
				scrollBarBullet.RefreshLayout();
			}
		}
		else
		{
			if(scrollBarBullet != null)
			{
				float fPercent = (mask.pivotedPosition.y-content.position.y)/(content.size.y-mask.size.y);
				float fy = mask.pivotedPosition.y + fPercent*(mask.size.y-scrollBarBullet.size.y); 
				
				scrollBarBullet.position = new Vector2(scrollBarBullet.position.x, fy);
				scrollBarBullet.RefreshLayout();
			}
		}
	}

	void SetPos(float x, float y)
	{
		if(pos_rect != null)
		{
			pos_rect.position = new Vector2(x, y); 
			pos_rect.RefreshLayout(true);
		}
	}

	public Vector2 GetSize()
	{
		// Returns a zero vector when no Gfx2DRect was found on enable.
		Vector2 vec = new Vector2(0,0);
		
		if(pos_rect != null )
		{
			vec = pos_rect.size;
		}
		
		return vec;
	}

	IEnumerator WaitForFadeInEnd()
	{
		// This always waits at least one 0.1 s step before testing isAnimating, then polls until
		// the fade stops or there is no fade component.
		do
		{
			yield return new WaitForSeconds( 0.1f );

		}while(fadeComponent != null && fadeComponent.isAnimating);

		FadeOut();
	}
}
