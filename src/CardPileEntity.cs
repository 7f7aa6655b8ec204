/*
 * Holds one side's cards as a pile shown by a single graphic and a count label. Every change
 * except a batched Add calls Refresh, which hides the pile when it is empty and writes the count
 * as "X" followed by the number.
 */
using System.Collections.Generic;

public class CardPileEntity : Entity
{
	Gfx2DRect pile;
	Gfx2DMesh_Text pileSize;

	List<CardInstance> items;
	
	public CardPileEntity(SideLogic sideLogic)
		: base(sideLogic)
	{
		items = new List<CardInstance>();

		pile = null;
		pileSize = null;
	}
	
	public void Add(CardInstance item, bool refreshGraphics = true)
	{
		Util.Assert(item != null);
		Util.Assert(!items.Contains(item));

		items.Add(item);

		if (refreshGraphics)
		{
			Refresh();
		}
	}
	
	public void AddAll(List<CardInstance> newItems)
	{
		// Adds every card without refreshing, then refreshes once.
		newItems.ForEach(ci => Add(ci, false));
		Refresh();
	}
	
	public void Remove(CardInstance item)
	{
		Util.Assert(item != null);
		Util.Assert(items.Contains(item));

		int index = items.FindIndex(it => object.ReferenceEquals(it, item));
						
		items.RemoveAt(index);

		Refresh();
	}

	public List<CardInstance> Items
	{
		get
		{
			return items.ConvertAll(ci => ci);
		}
	}

	public bool Contains(CardInstance cardInst)
	{
		return items.Contains(cardInst);
	}
	
	public int Count
	{
		get { return items.Count; }
	}

	public CardInstance this[int key] { get { return items[key]; } }	

	public override void Refresh()
	{
		// We need this first, since widget don't keep data
		base.Refresh();

		if (pile != null)
		{
			pile.gameObject.SetActive(items.Count > 0);
			
			// The label is only updated while a pile graphic is attached.
			if (pileSize != null)
			{
				pileSize.SetText("X" + items.Count);
			}
		}
	}

	/// <summary>
	/// Either widget may be null; with no pile attached, HasWidget is false and Refresh changes no
	/// graphics.
	/// </summary>
	public void SetWidgets(Gfx2DRect pile_, Gfx2DMesh_Text pileSize_)
	{
		pile = pile_;
		pileSize = pileSize_;
		Refresh();
	}

	public override bool HasWidget()
	{
		return pile != null;
	}

	public Gfx2DRect Widget
	{
		get { return pile; }
	}
}
