/*
 * Pairs a window button with the text mesh that labels it.
 */
using System;

[Serializable]
public class GenericPopupButtonWithText
{
    public Gfx2DWindowButton button;
    public Gfx2DMesh_Text text;
}
