/*
 * Component exposing two sprites, a sprite mesh and an OnToggleFullLog handler.
 */
using UnityEngine;

public class VisualLogToggleButton : MonoBehaviour
{
	public Sprite spriteExitFullLog;
	public Sprite spriteExiLineLog;
	public Gfx2DMesh_Sprite buttonSprite; 

	public void OnToggleFullLog() {
	}
}
