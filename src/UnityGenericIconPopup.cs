/*
 * Adds an icon to the generic popup, set to the first sprite in errorAtlas whose name matches the
 * id; otherwise unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnityGenericIconPopup : UnityGenericPopup
{
    [SerializeField] private Image iconRef;
    [SerializeField] private Sprite[] errorAtlas;

    public void SetIcon(string _id)
    {
        foreach(Sprite t in errorAtlas)
        {
            if(t.name == _id)
            {
                iconRef.sprite = t;
                break;
            }
        }
    }
}
