/*
 * Carries the announcement to display and the action to run after its popup is dismissed, both
 * passed to the constructor.
 */
using UnityEngine;
using UnityEngine.Events;

public class GenericAnnouncementPopupContext : Gfx2DWindowContext
{
    public AnnouncementContent announcementContent = null;
    public UnityAction onWindowClosed = null;

    public GenericAnnouncementPopupContext(AnnouncementContent _announcementContent, UnityAction _onWindowClosed)
    {
        announcementContent = _announcementContent;
        onWindowClosed = _onWindowClosed;
    }
}
