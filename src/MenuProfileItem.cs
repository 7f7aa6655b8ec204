/*
 * Base profile slot that stores the assigned product and exposes it read-only. Subclasses override
 * SetAs and SetHidden to update their visuals.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuProfileItem : Gfx2DComponent
{

  protected ProductAsset product;
  public ProductAsset LinkedProduct { get { return product; } }

  protected virtual void SetHidden()
  {
  }

  public virtual void SetAs(ProductAsset item)
  {
    product = item;
  }
}
