/*
 * Writes the manager's localized string for textId into this object's Gfx2DMesh_Text at Start or
 * on each SetText call; without a manager or that component it does nothing.
 */
using UnityEngine;

public class LocalizedTextsComponent : MonoBehaviour
{
	public string textId;
	public bool setTextAtStart = true;

    void Start()
	{
		if (setTextAtStart)
		{
			UpdateText();
		}
    }

    public void SetText(string _txtId)
    {
		textId = _txtId;
		UpdateText();

    }
    private void UpdateText()
    {
		if (LocalizedTextsManager.Instance != null)
		{
			Gfx2DMesh_Text textPro = GetComponent<Gfx2DMesh_Text>();
			if (textPro != null)
			{
				textPro.SetText(LocalizedTextsManager.Instance.GetLocalizedText(textId));
			}
		}
    }
}
