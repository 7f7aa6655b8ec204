using UnityEngine;

/// <summary>
/// Base of the tiles that show a product on offer.
/// </summary>
[RequireComponent(typeof(Gfx2DRect))]
public class ProductUI : Gfx2DComponent
{
}
