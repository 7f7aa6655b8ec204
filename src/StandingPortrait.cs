/*
 * Holds one avatar portrait under portraitParent, replacing the previous one on each InitPortrait
 * and destroying it when this component is destroyed.
 */
using UnityEngine;

public class StandingPortrait : MenuStandingPortrait
{
    public Gfx2DRect portraitParent;

    [HideInInspector]
    public Gfx2DRect portraitObj;

    public void InitPortrait(GameObject avatar, bool flipPortrait)
    {
        if (portraitObj != null)
        {
            DestroyPortrait();
        }

        // The avatar prefab needs a Gfx2DRect on its root, because it is read straight after
        // instantiation and used for parenting.
        portraitObj = Instantiate<GameObject>(avatar).GetComponent<Gfx2DRect>();
        portraitObj.SetParent(portraitParent);
        portraitObj.gameObject.SetActive(true);
        // The flip only applies when the root has a sprite mesh; other portraits stay unflipped.
        if (flipPortrait && portraitObj.GetComponent<Gfx2DMesh_Sprite>() != null)
        {
            portraitObj.GetComponent<Gfx2DMesh_Sprite>().flipHorizontal = true;
        }
    }

    public void DestroyPortrait()
    {
        if (portraitObj != null)
        {
            Util.Destroy(portraitObj.gameObject);
            portraitObj = null;
        }
    }

    void OnDestroy()
    {
        DestroyPortrait();
    }
}
