/*
 * Button for one options menu entry whose look depends on menuBtnContentType: ICON_MENU entries
 * swap their icon sprite on press and release, ON_OFF_MENU entries show on/off text and colour
 * through TurnOnOff, and other types ignore these calls.
 */
using UnityEngine;
using UnityEngine.Events;

public class MenuOptionsMenuEntry : Gfx2DWindowButtonCustom
{
    public enum OptionsMenuType
    {
        MUSIC_MENU = 1,
        SFX_MENU,
        NOTIFICATIONS_MENU,
        NEWS_MENU,
        FACEBOOK_LOGIN_MENU,
        LEADERBOARD_MENU,
        ABOUT_MENU,
        SUPPORT_MENU,
        JALVABEX_ACCOUNT_MENU,
        PRIVACY_POLICY_MENU,
        EULA_MENU,
    }

    public enum OptionsMenuBtnContentType
    {
        ON_OFF_MENU = 1,
        ICON_MENU,
        NOTIFICATION_MENU,
        SIMPLE_MENU,
    }

    public OptionsMenuType menuType = OptionsMenuType.ABOUT_MENU;
    public OptionsMenuBtnContentType menuBtnContentType = OptionsMenuBtnContentType.SIMPLE_MENU;

    public Gfx2DMesh_Text onOffText;
    public Color txtONColor;
    public Color txtOFFColor;
    public string onText;
    public string offText;

    public Gfx2DMesh_Sprite menuIcon;
    public Sprite menuIconPressed;
    public Sprite menuIconReleased;

    public Gfx2DMesh_Text txtNotification;

    public void OnBtnPressed()
    {
        if (menuBtnContentType == OptionsMenuBtnContentType.ICON_MENU)
            menuIcon.SetSprite(menuIconPressed);
    }

    public void OnBtnReleased()
    {
        if (menuBtnContentType == OptionsMenuBtnContentType.ICON_MENU)
            menuIcon.SetSprite(menuIconReleased);
    }

    /// <summary>
    /// Text and colour come from the on/off fields and the mesh is rebuilt so the change shows.
    /// Turning off also sets the inherited icon to the disabled button sprite; turning on leaves
    /// the icon as it is.
    /// </summary>
    public void TurnOnOff(bool turnOn)
    {
        if (menuBtnContentType == OptionsMenuBtnContentType.ON_OFF_MENU)
        {
            onOffText.SetText(turnOn ? onText : offText);
            onOffText.SetColor(turnOn ? txtONColor : txtOFFColor);
            onOffText.CreateMesh();
            if (!turnOn)
            {
                icon.SetSprite(buttonStates.disabled.sprite);
            }
        }
    }
}
