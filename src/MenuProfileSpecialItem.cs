/*
 * Profile slot that, when given a product, shows its display name and small prefab. When given
 * null, it shows the hidden image and placeholder name.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuProfileSpecialItem : MenuProfileItem
{
  public GameObject hiddenItemImage;
  public GameObject gainedItemHolder;

  public GameObject hiddenItemName;
  public Gfx2DMesh_Text gainedItemName;

  protected override void SetHidden()
  {

    hiddenItemImage.SetActive(true);

    hiddenItemName.SetActive(true);
    gainedItemName.gameObject.SetActive(false);

    gainedItemHolder.transform.Clear();
  }

  public override void SetAs(ProductAsset item)
  {
    // The base call runs first, so LinkedProduct matches the argument even when it is null.
    base.SetAs(item);

    if (item != null)
    {
      hiddenItemImage.SetActive(false);

      hiddenItemName.SetActive(false);
      gainedItemName.gameObject.SetActive(true);
      gainedItemName.SetText(item.displayName);

      // The holder is cleared before instantiating, so calling SetAs again leaves a single prefab
      // in place.
      gainedItemHolder.transform.Clear();

      if (item.uiPrefabSmall != null)
      {
        GameObject go = GameObject.Instantiate(item.uiPrefabSmall);
        go.SetActive(true);
        go.transform.SetParent(gainedItemHolder.transform);
      }
    }
    else
    {
      SetHidden();
    }
  }
}
