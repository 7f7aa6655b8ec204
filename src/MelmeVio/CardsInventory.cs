/*
 * Builds views of the inherited card-id-to-count map: a list of cards with their counts, a
 * distinct list of card assets, and amount lookups for a single card.
 */
using System.Collections.Generic;

namespace MelmeVio
{
    namespace User
    {
        /// <summary>
        /// Pairs a resolved card asset with how many the player holds. AbilityInventory builds the
        /// same type.
        /// </summary>
        public class InventoryCard
        {
            public CardAsset card;
            public int count;
        }

        public class CardsInventory : InventoryEntity
        {
            public void GetCardsInventoryList(out List<InventoryCard> outList)
            {
                // One entry per dictionary key, resolved through CardManager's FindAvailableCard,
                // with the stored amount as its count. A new list is built on each call.
                outList = new List<InventoryCard>();
                foreach (int card_id in entity_dic.Keys)
                {
                    InventoryCard invCard = outList.Find(x => x.card.id == card_id);
                    if (invCard == null)
                    {
                        invCard = new InventoryCard()
                        {
                            card = CardManager.Instance.FindAvailableCard(card_id),
                            count = entity_dic[card_id]
                        };

                        outList.Add(invCard);
                    }
                    else
                    {
                        invCard.count++;
                    }
                }
            }

            public List<CardAsset> GetCardAssetList()
            {
                List<CardAsset> cardAssets = new List<CardAsset>();
                foreach (int card_id in entity_dic.Keys)
                {
                    CardAsset card = CardManager.Instance.FindAvailableCard(card_id);
                    // Contains keeps the result distinct when several ids resolve to the same
                    // asset. Order follows dictionary enumeration.
                    if (!cardAssets.Contains(card))
                    {
                        cardAssets.Add(card);
                    }
                }
                return cardAssets;
            }

            public int GetCardAmountInInventory(CardAsset card)
            {
                // Forwards to the id overload, which reads the inherited amount.
                return GetCardAmountInInventory(card.id);
            }

            public int GetCardAmountInInventory(int cardId)
            {
                return GetEntityAmount(cardId);
            }
        }
    }
}
