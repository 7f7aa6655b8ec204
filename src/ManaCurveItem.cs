/*
 * Shows one bar of a mana curve. ManaCurveItemData holds a mana value, a card count and a fill
 * amount. SetItem writes those to two texts and to the bar, then OnManaBarUpdated lifts the count
 * text to sit on top of the bar.
 */
using UnityEngine;
using UnityEngine.UI;
using MelmeVio.UI;

public class ManaCurveItemData : Gfx2DListItemData
{
    public int   manaVal;
    public int   cardsCount;
    public float fillPercentage;

    public ManaCurveItemData(int _manaVal, int _cardsCount, float _fillPercentage)
    {
        manaVal = _manaVal;
        cardsCount = _cardsCount;
        fillPercentage = _fillPercentage;
    }
}
public class ManaCurveItem : Gfx2DListItem
{
    public Gfx2DMesh_Text   manaValText;
    public Gfx2DMesh_Text   cardsCountText;
    public XpBar            manaBar;

    public override void SetItem(Gfx2DListItemData itemData)
    {
        base.SetItem(itemData);

        // SetItem expects a ManaCurveItemData here, and fillPercentage goes straight into the
        // bar's currentXp.
        ManaCurveItemData manaCurveItemData = data as ManaCurveItemData;
        
        manaValText.SetText(manaCurveItemData.manaVal.ToString());
        cardsCountText.SetText(manaCurveItemData.cardsCount.ToString());
        manaBar.currentXp = manaCurveItemData.fillPercentage;
        gameObject.GetComponent<Gfx2DRect>().RefreshLayout();
    }

    public void OnManaBarUpdated()
    {
        // Keeps x and puts y at the bar's top edge, which is position.y plus size.y.
        cardsCountText.Rect2D.position = new Vector2(cardsCountText.Rect2D.position.x, manaBar.xpBar.position.y + manaBar.xpBar.size.y);
        cardsCountText.Rect2D.RefreshLayout();
    }
}
