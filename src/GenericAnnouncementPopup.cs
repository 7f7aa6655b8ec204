/*
 * Window content that shows one announcement's title and text from its
 * GenericAnnouncementPopupContext. On OK it closes the window and then runs the context's
 * onWindowClosed action, which the announcement manager sets to show the next announcement.
 */
using UnityEngine;
using UnityEngine.Events;

public class GenericAnnouncementPopup : MenuWindowContent
{
    public Gfx2DMesh_Text popupText;
    public Gfx2DMesh_Text titleText;

    private GenericAnnouncementPopupContext ctx;

    public override void OnOpen()
    {
        base.OnOpen();

        ctx = this.GetContext<GenericAnnouncementPopupContext>();

        if (ctx != null && ctx.announcementContent != null)
        {
            this.Init(ctx.announcementContent.title, ctx.announcementContent.text);
        }
        else
        {
            // Without a context or content, the window closes at once and onWindowClosed is not
            // run.
            WindowManager.Instance.CloseWindow();
        }
    }

    public void Init(string _titleText, string _popupText)
    {
        popupText.SetText(_popupText);
        titleText.SetText(_titleText);
    }

    public void OnBtnOk()
    {
        // The window is closed before the callback, so the next announcement's window opens only
        // after this one is gone.
        WindowManager.Instance.CloseWindow();

        if (ctx != null && ctx.onWindowClosed != null)
        {
            ctx.onWindowClosed();
        }
    }
}
