/*
 * Refills the played-cards list with the most recent entries of CardGameLogic's cardsPlayed,
 * newest first, and refreshes the layout once at the end.
 */
using UnityEngine;

public class CardsPlayedWidget : MonoBehaviour
{
    public Gfx2DListCtrlLite cardsPlayedList;
    public int historyTurns = 7;

    public void Refresh()
    {
        cardsPlayedList.Clear();

        // reverse order (put last played on final on the list)
        var cardsPlayed = CardGameLogic.Instance.cardsPlayed;
        // Example: with 10 cards and historyTurns 7 this adds indexes 9 down to 3; with 4 cards it
        // adds 3 down to 0.
        for (int i = cardsPlayed.Count - 1 ; i >= cardsPlayed.Count - historyTurns && i >= 0 ; --i)
        {
            var cardInst = cardsPlayed[i];
            cardsPlayedList.AddItem(new CardsPlayedItemData(cardInst, EntityListItemData.OwnerType.HISTORY), false);
        }
        cardsPlayedList.GetComponent<Gfx2DRect>().RefreshLayout();
    }
}
