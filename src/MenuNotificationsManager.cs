using System.Collections.Generic;
using UnityEngine;

namespace MelmeVio.Managers
{
    /// <summary>
    /// Scene singleton holding the menu's notification banners, so a full-screen window can
    /// clear them all.
    /// </summary>
    public class MenuNotificationsManager : GenericComponent
    {
        private static MenuNotificationsManager ms_instance;
        public static MenuNotificationsManager Instance { get { return ms_instance; } }

        public List<GenericNotificationWidget> menuNotifications = new List<GenericNotificationWidget>();

        void Awake()
        {
            if (ms_instance == null)
            {
                ms_instance = this;
            }
            else
            {
                DestroyImmediate(this);
            }
        }

        void OnDestroy()
        {
            if (ReferenceEquals(ms_instance, this))
            {
                ms_instance = null;
            }
        }

        /// Drops every queued banner and hides the widgets.
        public void HideAllMenuNotifications()
        {
            menuNotifications.ForEach(n => n.Reset());
        }
    }
}
