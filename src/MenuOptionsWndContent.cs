/*
 * Options menu that shows and toggles the static music, sound effect and notification switches,
 * and opens popups, windows or external pages. OnOpen sets each entry's on/off display from the
 * AudioManager and LocalNotificationManager statics, then fills in the user id and version text.
 * OnBtnPressed branches on the menu type of the pressed entry. The account entry closes the window
 * and sends a profile request; its success callback reads a link from the response and opens it.
 */
using UnityEngine;
using System.Collections.Generic;
using MelmeVio.User;
using UnityEngine.Events;

public class MenuOptionsWndContent : Gfx2DWindowContent
{
  public MenuOptionsMenuEntry menuMusic;

  public MenuOptionsMenuEntry menuSFX;

  public MenuOptionsMenuEntry menuNotifications;

  public Gfx2DMesh_TextNoColor userID;

  public Gfx2DMesh_TextNoColor version;



  public override void OnOpen()
  {
    base.OnOpen();
    menuMusic.TurnOnOff(AudioManager.musicIsOn);
    menuSFX.TurnOnOff(AudioManager.sfxIsOn);
    menuNotifications.TurnOnOff(LocalNotificationManager.notificationIsOn);
    userID.SetText(User.Instance.GetUserCredentials.id.ToString());
    // For example, an application version of 1.2 and a build number of 45 display as "V1.2 45".
    string appVersion = Application.version + " " + SystemSettings.GetBuildNumber;
    version.SetText("V" + appVersion);
  }

  public void OnBtnPressed(MenuOptionsMenuEntry menuButton)
  {
    switch (menuButton.menuType)
    {
      case MenuOptionsMenuEntry.OptionsMenuType.MUSIC_MENU:
        // The static flag is flipped first, and the entry visual and the audio playback both read
        // it, so the display and the sound state always agree.
        AudioManager.musicIsOn = !AudioManager.musicIsOn;
        menuButton.TurnOnOff(AudioManager.musicIsOn);
        AudioManager.Instance.MusicOnOff(AudioManager.musicIsOn);
        break;
      // End of case.

      case MenuOptionsMenuEntry.OptionsMenuType.SFX_MENU:
        AudioManager.sfxIsOn = !AudioManager.sfxIsOn;
        menuButton.TurnOnOff(AudioManager.sfxIsOn);
        AudioManager.Instance.SFXOnOff(AudioManager.sfxIsOn);
        break;
      // End of case.

      case MenuOptionsMenuEntry.OptionsMenuType.NOTIFICATIONS_MENU:
        // This case only flips the flag and updates the visual. Nothing else is called here.
        LocalNotificationManager.notificationIsOn = !LocalNotificationManager.notificationIsOn;
        menuNotifications.TurnOnOff(LocalNotificationManager.notificationIsOn);
        break;
      // End of case.

      case MenuOptionsMenuEntry.OptionsMenuType.NEWS_MENU:
        WindowManager.Instance.OpenWindow("genericPopup", false, new GenericPopupContext(GenericPopupLayoutEnum.MESSAGE_BUTTONS, "No news available", new List<GenericPopupButton>() { new GenericPopupButton("OK") }, true));
        break;
      // End of case.

      case MenuOptionsMenuEntry.OptionsMenuType.FACEBOOK_LOGIN_MENU:
        WindowManager.Instance.OpenWindow("genericPopup", false, new GenericPopupContext(GenericPopupLayoutEnum.MESSAGE_BUTTONS, "Coming Soon!", new List<GenericPopupButton>() { new GenericPopupButton("OK") }, true));
        break;
      // End of case.

      case MenuOptionsMenuEntry.OptionsMenuType.ABOUT_MENU:
        WindowManager.Instance.OpenWindow("aboutMenu", false, null);
        break;
      // End of case.  

      case MenuOptionsMenuEntry.OptionsMenuType.SUPPORT_MENU:
        Application.OpenURL(SystemSettings.Instance.HelpshiftLink);
        break;
      // End of case.       

      case MenuOptionsMenuEntry.OptionsMenuType.PRIVACY_POLICY_MENU:
        Application.OpenURL(SystemSettings.Instance.PrivacyPolicy);
        break;
      // End of case.       

      case MenuOptionsMenuEntry.OptionsMenuType.EULA_MENU:
        Application.OpenURL(SystemSettings.Instance.EULA);
        break;
      // End of case. 
      
      case MenuOptionsMenuEntry.OptionsMenuType.JALVABEX_ACCOUNT_MENU:
        {
          // The options window closes before the request is sent. The link is opened later, from
          // the success callback.
          WindowManager.Instance.CloseWindow(true);

          // Request URL
          var request = new RequestJALVABEXProfile(RequestManagerPlayer.Instance);
          // Only a success callback is registered.
          request.SetCallbacks(OnGetJALVABEXProfileSuccess);
          RequestManagerPlayer.Instance.MakeRequest(request);
        }
        break;
      // End of case.
    }
  }

  private void OnGetJALVABEXProfileSuccess(RequestBase r)
  {
    RequestJALVABEXProfile.Helper helper = new RequestJALVABEXProfile.Helper();
    try
    {
      // FromJsonOverwrite fills the helper's fields from the payload. If the JSON is malformed,
      // the exception is logged and the helper keeps its default values.
      JsonUtility.FromJsonOverwrite(r.GetResponsePayload(), helper);
    }
    catch(System.Exception e)
    {
      Debug.LogException(e);
    }
    // If the link is missing or empty, nothing is opened.
    if (!string.IsNullOrEmpty(helper.link))
    {
      Application.OpenURL(helper.link);
    }
  }
}
