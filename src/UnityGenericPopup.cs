/*
 * Fills a uGUI popup's title, body and a fixed pool of buttons, translating text through
 * LocalizedTextsManager when asked and when it exists.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UnityGenericPopup : MonoBehaviour 
{
	[SerializeField] private Text titleRef;
	[SerializeField] private Text bodyRef;
	[SerializeField] private Button[] buttons;
	[SerializeField] private Text[] buttonsText;
	private int btnCount =0;

	private void Awake()
	{
		// Creates an EventSystem with a standalone input module when the scene has none, since
		// uGUI buttons get no clicks without one.
		if (UnityEngine.EventSystems.EventSystem.current == null) 
		{
			new GameObject("EventSystem", typeof(UnityEngine.EventSystems.EventSystem), typeof(UnityEngine.EventSystems.StandaloneInputModule));
		}
	}

	public void SetTitle(string _value, bool _isLocalized = false)
	{
		if (_isLocalized && LocalizedTextsManager.Instance != null) 
		{
			titleRef.text = LocalizedTextsManager.Instance.GetLocalizedText (_value);
		}
		else 
		{
			titleRef.text = _value;
		}
	}

	public void SetBody(string _value, bool _isLocalized = false)
	{
		if (_isLocalized && LocalizedTextsManager.Instance != null) 
		{
			bodyRef.text = LocalizedTextsManager.Instance.GetLocalizedText (_value);
		}
		else 
		{
			bodyRef.text = _value;
		}
	}

	public void AddButton(GenericPopupButton _btn)
	{
		// Slots fill in order, and buttonsText must match buttons by index; calls beyond
		// buttons.Length are dropped.
		if(btnCount < buttons.Length)
		{
			buttons[btnCount].gameObject.SetActive(true);
			buttonsText[btnCount].text = _btn.buttonText;
			buttons[btnCount].onClick.AddListener (()=>{_btn.onButtonPressed.Invoke();});
			btnCount++;
		}
	}

	public void ClearButtons()
	{
		// Walks back over the used slots, hiding them and removing their listeners so a reused
		// slot does not fire an earlier callback.
		while(btnCount > 0)
		{
			btnCount--;
			buttons[btnCount].gameObject.SetActive(false);
			buttons[btnCount].onClick.RemoveAllListeners();
		}
	}
}
