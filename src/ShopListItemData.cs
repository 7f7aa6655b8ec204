using MelmeVio.Data;

/// <summary>
/// A column of the shop: one offer of a category; the first of each category shows its name.
/// </summary>
public class ShopListItemColumnData : Gfx2DListItemData
{
	public string category;
	public ShopServer product;
	public bool isFirstInCategory;

	public ShopListItemColumnData(string category_, ShopServer product_, bool isFirstInCategory_)
	{
		this.category = category_;
		this.product = product_;
		this.isFirstInCategory = isFirstInCategory_;
	}
}

/// <summary>
/// A column of two offers of a category, one above the other; product2 is null for an odd last one.
/// </summary>
public class ShopListItemDoubleRowData : Gfx2DListItemData
{
	public string category;
	public ShopServer product1;
	public ShopServer product2;
	public bool isFirstInCategory;

	public ShopListItemDoubleRowData(string category_, ShopServer product1_, ShopServer product2_, bool isFirstInCategory_)
	{
		this.category = category_;
		this.product1 = product1_;
		this.product2 = product2_;
		this.isFirstInCategory = isFirstInCategory_;
	}
}

/// <summary>
/// The shop's column of today's daily deals.
/// </summary>
public class ShopListItemDailyDealsData : Gfx2DListItemData
{
	public RequestDailyDeals.Info deals;

	public ShopListItemDailyDealsData(RequestDailyDeals.Info deals_)
	{
		this.deals = deals_;
	}
}
