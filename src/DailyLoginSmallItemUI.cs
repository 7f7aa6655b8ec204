/*
 * Sets the value text of one small login item.
 */
using UnityEngine;

public class DailyLoginSmallItemUI : MonoBehaviour
{
    public Gfx2DMesh_Text valueText;

    public void SetValueText(string text)
    {
        valueText.SetText(text);
    }
}
