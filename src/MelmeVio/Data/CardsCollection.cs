using System;
using System.Collections.Generic;

namespace MelmeVio.Data
{
    /// <summary>
    /// The server's cards, one record per card and level. The levels of one card share
    /// baseCardId, the id of its first level (0 on the first level itself).
    /// </summary>
    public class CardsCollection : ServerDataCollection<CardsCollection.CardsEnv>
    {
        [Serializable]
        public class CardsEnv
        {
            public List<CardAsset.HelperCardWithId> collection = new List<CardAsset.HelperCardWithId>();
        }

        public CardsCollection()
        {
            fileName = "CardsCollection";
        }

        CardAsset.HelperCardWithId Find(int id)
        {
            return env.collection.Find(x => x.id == id);
        }

        static int BaseCardId(CardAsset.HelperCardWithId record)
        {
            return record.baseCardId > 0 ? record.baseCardId : record.id;
        }

        /// <summary>
        /// Every level of the card's card, in no set order; empty for a card the table lacks.
        /// </summary>
        List<CardAsset.HelperCardWithId> GetLevels(CardAsset card)
        {
            CardAsset.HelperCardWithId record = Find(card.id);
            if (record == null)
            {
                return new List<CardAsset.HelperCardWithId>();
            }
            int baseCardId = BaseCardId(record);
            return env.collection.FindAll(x => BaseCardId(x) == baseCardId);
        }

        /// <summary>
        /// The id of the card's next level, or MultiAssetRoot.INVALID_ID at the last level.
        /// </summary>
        public int GetNextUpgradeForCard(CardAsset card)
        {
            CardAsset.HelperCardWithId next = GetLevels(card).Find(x => x.level == card.level + 1);
            return next != null ? next.id : MultiAssetRoot.INVALID_ID;
        }

        /// <summary>
        /// The highest level of the card; its own level when the table lacks it.
        /// </summary>
        public int GetMaxLevelForCard(CardAsset card)
        {
            int maxLevel = card.level;
            foreach (CardAsset.HelperCardWithId record in GetLevels(card))
            {
                maxLevel = Math.Max(maxLevel, record.level);
            }
            return maxLevel;
        }

        /// <summary>
        /// The id of the highest level of the card that the player owns (upgrading replaces a
        /// level by the next), the card's own id when the player owns none, and
        /// MultiAssetRoot.INVALID_ID for a card the table lacks.
        /// </summary>
        public int GetCurentLevelCardIdForCard(CardAsset card)
        {
            List<CardAsset.HelperCardWithId> levels = GetLevels(card);
            if (levels.Count == 0)
            {
                return MultiAssetRoot.INVALID_ID;
            }
            levels.Sort((x, y) => y.level - x.level);
            MelmeVio.User.CardsInventory cards = MelmeVio.User.User.Instance.GetInventory.card_inventory;
            CardAsset.HelperCardWithId owned = levels.Find(x => cards.GetCardAmountInInventory(x.id) > 0);
            return owned != null ? owned.id : card.id;
        }

        /// <summary>
        /// Makes the asset's runtime cards match the table: a new card for each id it lacks, new
        /// stats where a card differs from its record.
        /// </summary>
        public void SyncClientAsset(CardManagerAsset asset)
        {
            foreach (CardAsset.HelperCardWithId record in env.collection)
            {
                CardAsset card = asset.AvailableCards.Find(x => x.id == record.id);
                if (card == null)
                {
                    card = CardAsset.GenerateRuntime(record.id, record.type);
                    if (card == null)
                    {
                        continue;
                    }
                    card.LoadFromHelper(record);
                    asset.AvailableCards.Add(card);
                }
                else if (!record.SameAs(card))
                {
                    card.LoadFromHelper(record);
                }
            }
        }
    }
}
