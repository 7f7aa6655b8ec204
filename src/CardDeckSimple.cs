/*
 * Keeps one side's deck as a list whose last element is the top card, so draws pop from the end.
 * AddRandom and TakeRandom use random positions only when the game asset's shuffleDecksAtStart is
 * set; otherwise they act on the top. Shuffle does a Fisher-Yates shuffle, or, when the side's
 * mana-biased setting is enabled, a weighted sort that tends to put cheap cards near the top.
 * AddRandom and Shuffle seed Unity's Random from a value stored on the deck and save Random.seed
 * back into it afterwards.
 */
using System.Collections.Generic;
using UnityEngine;

public class CardDeckSimple : ICardDeck {
    private SideLogic sideLogic;
    private int shuffleSeed;
    private int addRandomSeed;
    /// <summary>
    /// The largest count reached through Add; MaxCount returns it.
    /// </summary>
    private int maxSize;
    public List<CardInstance> cards;

    public CardDeckSimple(SideLogic sideLogic_)
    {
        sideLogic = sideLogic_;
        cards = new List<CardInstance>();
        shuffleSeed = Random.Range(0, int.MaxValue);
        addRandomSeed = Random.Range(0, int.MaxValue);
        maxSize = 0;
    }

    CardInstance ICardDeck.Top()
    {
        Util.Assert(cards.Count > 0);
        return cards[cards.Count - 1];
    }

    CardInstance ICardDeck.PopTop()
    {
        Util.Assert(cards.Count > 0);

        CardInstance cardInst = cards[cards.Count - 1];
        cards.RemoveAt(cards.Count - 1);

        return cardInst;
    }

    void ICardDeck.Add(CardInstance card)
    {
        Util.Assert(card != null);
        cards.Add(card);
        maxSize = Mathf.Max(maxSize, cards.Count);
    }

    void ICardDeck.AddRandom(CardInstance card)
    {
        Util.Assert(card != null);

        if (!CardGameLogic.Instance.CardGameAsset.shuffleDecksAtStart)
        {
            // Index Count is the top, so with shuffling off the new card is the next one drawn.
            cards.Insert(cards.Count, card);
            return;
        }

        Random.seed = addRandomSeed;
        // The range spans slots 0 through Count, from the bottom to just above the top.
        cards.Insert(Util.RandomRange(0, cards.Count + 1), card);
        addRandomSeed = Random.seed;
    }

    bool ICardDeck.HasCardsToDraw()
    {
        return cards.Count > 0;
    }

    void ICardDeck.Shuffle()
    {
        Random.seed = shuffleSeed;

        if ((!sideLogic.IsBot() && SystemSettings.Instance.EnablePlayerShuffleManaBiased) || 
            (sideLogic.IsBot() && SystemSettings.Instance.EnableBotShuffleManaBiased))
        {
            List<DeckShuffleData> cardSorting = cards.ConvertAll(c => new DeckShuffleData(c));
            // Sorts by descending order, leaving the lowest values at the end, which is the top.
            // Order is random between 0 and cost squared, so a cost-0 card always gets 0 and sits
            // near the top, while a cost-3 card can land anywhere up to 9. Differences under
            // 0.0001 truncate to 0 and compare as equal.
            cardSorting.Sort((x, y) => (int)(10000 * (y.order - x.order)));
            cards.Clear();
            cards.AddRange(cardSorting.ConvertAll(sd => sd.card));
        } else {
            Util.ShuffleByFisherYates(cards);
        }

        shuffleSeed = Random.seed;
    }

    class DeckShuffleData {
        public CardInstance card;
        public float order;

        public DeckShuffleData(CardInstance card_)
        {
            card = card_;
            float cost = card.asset.cost; // to float/real for squaring
            float sq_cost = cost * cost;
            order = Util.RandomRange(0f, sq_cost);
        }
    }

    int ICardDeck.TotalCount()
    {
        return cards.Count;
    }

    int ICardDeck.CurrentCount()
    {
        return cards.Count;
    }

    int ICardDeck.MaxCount()
    {
        return maxSize;
    }

    CardInstance ICardDeck.GetElementById(int id)
    {
        return cards.Find(x => x.slotId == id);
    }

    void ICardDeck.Remove(CardInstance card)
    {
        cards.Remove(card);
    }

    CardInstance ICardDeck.TakeRandom()
    {
        if (!CardGameLogic.Instance.CardGameAsset.shuffleDecksAtStart)
            return ((ICardDeck) this).PopTop();

        // Requires a non-empty deck; the index is picked from 0 to Count - 1.
        int i = Util.RandomRange(0, cards.Count);
        CardInstance cardInst = cards[i];

        cards.RemoveAt(i);

        return cardInst;
    }
}
