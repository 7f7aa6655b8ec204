/*
 * Shows a badge with a text label over a parent item. Initialization creates an instance of the
 * badge prefab under that parent, later calls show, hide or re-text it, and disabling this
 * component destroys it. Initialization has to run first; until it creates the instance, showing,
 * hiding and text updates do nothing.
 */
using UnityEngine;


public class BadgeItem : MonoBehaviour
{
    public BadgeTemplate badgePrefab = null;
    
    private BadgeItem badgeParent = null;
    private BadgeTemplate badgeItem = null;

    public void BadgeNotifInitItem(BadgeItem badgeItme, BadgeTemplate prefab, string text)
    {
        badgeParent = badgeItme;
        badgePrefab = prefab;
        if (badgeItme != null && badgePrefab != null)
        {
            badgeItem = Instantiate(badgePrefab).GetComponent<BadgeTemplate>();
            badgeItem.transform.SetParent(badgeItme.transform);
            badgeItem.gameObject.transform.position = badgeItme.transform.position;
        }
        BadgeNotifSetActive(true, text);
    }
    
    public void OnDisable()
    {
        if(badgeItem != null)
        {
            Util.Destroy(badgeItem.gameObject);
            badgeItem = null;
        }
    }
    

    public void BadgeNotifSetActive(bool isActive, string text = "")
    {
        if (badgeItem != null)
        {
            if (isActive)
            {
                //update text
                if(text != null && badgePrefab.badgeText != null)
                {
                    badgeItem.gameObject.SetActive(true);
                    BadgeNotifUpdateText(text);
                }
            }
            else
            {
                badgeItem.gameObject.SetActive(false);
            }
        }

    }

    public void BadgeNotifUpdateText(string text)
    {
        // Once the text is set, the layout of the parent's Gfx2DRect is refreshed. So the parent
        // passed to BadgeNotifInitItem must carry that component.
        if (badgeItem != null && text != null && badgePrefab.badgeText != null)
        {
            badgeItem.badgeText.SetText(text);

            //to refresh the text
            badgeParent.gameObject.GetComponent<Gfx2DRect>().RefreshLayout();
        }
    }
}
