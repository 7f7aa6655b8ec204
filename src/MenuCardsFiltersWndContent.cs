/*
 * Window where mana, type and rarity filters are chosen. On open each list is preset from the
 * context's initial values, and Done passes the three current filters to onFiltersChosen before
 * closing. CardsFiltersUnityEvent is the serializable event that carries mana, type and rarity in
 * that order.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[System.Serializable]
public class CardsFiltersUnityEvent : UnityEngine.Events.UnityEvent<int, CardType, Rarity>
{
}

public class MenuCardsFiltersWndContext : Gfx2DWindowContext
{
    public int initialManaFilter = 0;
    public CardType initialTypeFilter;
    public Rarity initialRarityFilter;

    public CardsFiltersUnityEvent onFiltersChosen = null;
}

public class MenuCardsFiltersWndContent : MenuWindowContent
{
    MenuCardsFiltersWndContext _context;

    public ManaFiltersList manaList;
    public TypeFiltersList typeList;
    public RarityFiltersList rarityList;

    MenuCardsFiltersWndContext GetContext
    {
        get
        {
            if (_context == null)
            {
                var holder = gameObject.GetComponent<Gfx2DWindowContextHolder>();
                _context = holder == null ? null : (holder.context as MenuCardsFiltersWndContext);
            }
            return _context;
        }
    }

    public override void OnOpen()
    {
        base.OnOpen();

        // An initial value that no item matches leaves that list unselected, at ALL_FILTERS or
        // NONE.
        manaList.Setup(GetContext.initialManaFilter);
        typeList.Setup(GetContext.initialTypeFilter);
        rarityList.Setup(GetContext.initialRarityFilter);

        Util.Assert(GetContext != null, "Cards Filters menu not properly configured. Missing context!");
    }

    public void OnDoneBtnPressed()
    {
        // Without a listener the choice is dropped, but the window still closes.
        if (GetContext.onFiltersChosen != null)
        {
            GetContext.onFiltersChosen.Invoke(manaList.CurrentFilter, typeList.CurrentFilter, rarityList.CurrentFilter);
        }

        WindowManager.Instance.CloseWindow(true);
    }
}
