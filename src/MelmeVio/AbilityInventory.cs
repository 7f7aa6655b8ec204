/*
 * Turns the inherited id-to-count map of owned abilities into a list of InventoryCard entries, and
 * answers amount queries for a single card.
 */
using System.Collections.Generic;

namespace MelmeVio
{
    namespace User
    {
        public class AbilityInventory : InventoryEntity
        {
            public void GetAbilitiesAssetList(out List<InventoryCard> outList)
            {
                // Each dictionary key yields one entry. Its card comes from CardManager's
                // FindAvailableCharacter and its count is the amount stored under that key. A
                // fresh list is built on every call.
                outList = new List<InventoryCard>();
                foreach (int entity_id in entity_dic.Keys)
                {
                    InventoryCard invCard = outList.Find(x => x.card.id == entity_id);
                    if (invCard == null)
                    {
                        invCard = new InventoryCard()
                        {
                            card = CardManager.Instance.FindAvailableCharacter(entity_id),
                            count = entity_dic[entity_id]
                        };

                        outList.Add(invCard);
                    }
                    else
                    {
                        invCard.count++;
                    }
                }
            }

            public int GetHeroAmountInInventory(CardAsset card)
            {
                // Looks up by the card's id only.
                return GetEntityAmount(card.id);
            }
        }
    }
}
