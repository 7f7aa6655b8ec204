/*
 * Hosts one standing portrait under menuPortraitParent, built from the avatar or the class prefab
 * according to the portrait type. The old portrait is destroyed when it is replaced or when this
 * component is destroyed.
 */
using UnityEngine;

public class MenuStandingPortrait : Gfx2DComponent
{
    public Gfx2DRect menuPortraitParent;
    public StandingPortrait standingPortraitClassPrefab;
    public StandingPortrait standingPortraitAvatarPrefab;
    public ResourceSelectDecksHeroes menuPortraitPrefab;
    public bool flipPortrait;

    [HideInInspector]
    public StandingPortrait menuPortraitObj;

    public void InitStandingPortrait(GameObject crtPortraitPrefab, StandingPortraitType portraitType)
    {
        // A null prefab leaves any current portrait in place.
        if (crtPortraitPrefab == null)
        {
            return;
        }

        if (menuPortraitObj != null)
        {
            DestroyStandingPortrait();
        }

        // Any type other than TYPE_AVATAR, TYPE_CLASS included, uses the class prefab.
        menuPortraitObj = Instantiate<StandingPortrait>(portraitType == StandingPortraitType.TYPE_AVATAR? standingPortraitAvatarPrefab : standingPortraitClassPrefab);
        menuPortraitObj.transform.SetParent(menuPortraitParent.transform);
        menuPortraitObj.gameObject.SetActive(true);
        menuPortraitObj.InitPortrait(crtPortraitPrefab, flipPortrait);

        // The layout is refreshed after parenting so the new portrait is placed within this rect.
        this.Rect2D.RefreshLayout();
    }

    public void DestroyStandingPortrait()
    {
        if (menuPortraitObj != null)
        {
            Util.Destroy(menuPortraitObj.gameObject);
            menuPortraitObj = null;
        }
    }

    void OnDestroy()
    {
        DestroyStandingPortrait();
    }

    public enum StandingPortraitType
    {
        TYPE_AVATAR = 1,
        TYPE_CLASS,
    }
}
