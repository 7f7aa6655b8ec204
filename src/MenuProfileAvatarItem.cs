/*
 * Avatar slot in a profile list. A non-null product enables touch, hides the locked image and adds
 * the product's small UI prefab; a null product falls back to the hidden state. SetSelected only
 * swaps the background sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuProfileAvatarItem : MenuProfileItem
{
  public GameObject hiddenItemImage;
  public GameObject gainedItemHolder;

  public Gfx2DMesh_Sprite avatarBkg;

  public Sprite normalAvatarSprite;
  public Sprite selectedAvatarSprite;

  public Gfx2DInputReceiverGeneric touchComponent;

  protected override void SetHidden()
  {
    touchComponent.enabled = false;

    avatarBkg.SetSprite(normalAvatarSprite);

    hiddenItemImage.SetActive(true);
    // Clearing the holder removes any prefab from an earlier assignment.
    gainedItemHolder.transform.Clear();
  }

  public override void SetAs(ProductAsset item)
  {
    base.SetAs(item);

    if (item != null)
    {
      touchComponent.enabled = true;

      hiddenItemImage.SetActive(false);

      // SetAs always resets the background to normal, so the selection must be applied again with
      // SetSelected afterwards.
      avatarBkg.SetSprite(normalAvatarSprite);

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

  public void SetSelected(bool selected)
  {
    if (selected)
    {
      avatarBkg.SetSprite(selectedAvatarSprite);
    }
    else
    {
      avatarBkg.SetSprite(normalAvatarSprite);
    }
  }
}
