/*
 * Opens the fake input field's keyboard with empty text. When it returns non-empty text while a
 * game is running and the local player exists, the text is sent as a ChatAction through that
 * player.
 */
using UnityEngine;
using PVP;

public class VirtualKeyboardButton : MonoBehaviour {

    public FakeInputField fakeIField;

    public void OnShowVK()
    {
        if (fakeIField != null)
        {
            fakeIField.gameObject.SetActive(true);
            fakeIField.ShowKeyboard(string.Empty, OnVKDone);
        }
    }

    private void OnVKDone(string sValue)
    {
        if (sValue != null && sValue.Length > 0 && CardGameLogic.Instance != null && CardGameLogic.Instance.IsGameRunning() && 
            PlayersManager.Instance != null && PlayersManager.Instance.Me != null)
        {
            ChatAction lAction = new ChatAction();
            lAction.sMessage = sValue;

            PlayersManager.Instance.Me.DoAction(lAction);
        }
    }
}
