using System;
using System.Collections.Generic;
using UnityEngine;
using MelmeVio.Data;

namespace MelmeVio.User
{
    /// <summary>
    /// The player's level, XP, avatar, cards, abilities, currencies and decks, as the server last
    /// sent them and as the game changed them since (rewards given, costs paid).
    /// </summary>
    public class Inventory
    {
        /// <summary>
        /// The server's inventory: amounts by server id, and the player's decks.
        /// </summary>
        [Serializable]
        public class Helper
        {
            [Serializable]
            public class Amount
            {
                public int id;
                public int count;
            }

            public int level = 1;
            public int xp;
            public int avatarId;
            public List<Amount> cards = new List<Amount>();
            public List<Amount> abilities = new List<Amount>();
            public List<Amount> currencies = new List<Amount>();
            public List<InventoryDeck> decks = new List<InventoryDeck>();
        }

        /// <summary>
        /// Set when the download ended, also on error; hadDownloadError tells which.
        /// </summary>
        public bool downloadFinished = false;
        public bool hadDownloadError = false;

        public CardsInventory card_inventory = new CardsInventory();
        public AbilityInventory ability_inventory = new AbilityInventory();
        public CurrenciesInventory currency_inventory = new CurrenciesInventory();
        public DecksInventory decks_inventory = new DecksInventory();

        /// <summary>
        /// Levels start at 1.
        /// </summary>
        public int CurrentLevel { get; set; } = 1;
        public int CurrentXp { get; set; }
        public int AvatarId { get; set; }

        public void OnReceivedUserInventory(string payload)
        {
            Helper helper = JsonUtility.FromJson<Helper>(payload);
            DeleteFromLocal();
            CurrentLevel = helper.level;
            CurrentXp = helper.xp;
            AvatarId = helper.avatarId;
            helper.cards.ForEach(x => card_inventory.AddEntity(x.id, x.count));
            helper.abilities.ForEach(x => ability_inventory.AddEntity(x.id, x.count));
            helper.currencies.ForEach(x => currency_inventory.AddEntity(x.id, x.count));
            helper.decks.ForEach(x => decks_inventory.AddEntity(x));
            downloadFinished = true;
            hadDownloadError = false;
        }

        /// <summary>
        /// Empties the inventory and marks it not downloaded.
        /// </summary>
        public void Reset()
        {
            DeleteFromLocal();
            downloadFinished = false;
            hadDownloadError = false;
        }

        /// <summary>
        /// Drops what the client holds of the player.
        /// </summary>
        public void DeleteFromLocal()
        {
            CurrentLevel = 1;
            CurrentXp = 0;
            AvatarId = 0;
            card_inventory = new CardsInventory();
            ability_inventory = new AbilityInventory();
            currency_inventory = new CurrenciesInventory();
            decks_inventory = new DecksInventory();
        }

        /// <summary>
        /// Without the server: the inventory stays empty and counts as downloaded.
        /// </summary>
        public void FakeInit()
        {
            downloadFinished = true;
        }

        /// <summary>
        /// Gives the player one copy of every card the game has that they lack.
        /// </summary>
        public void FakeAddAllCardsInInventory(CardManagerAsset cardManagerAsset)
        {
            foreach (CardAsset card in cardManagerAsset.AvailableCards)
            {
                if (GetCardCnt(card) == 0)
                {
                    card_inventory.AddEntity(card.id, 1);
                }
            }
        }

        public int GetPlayerLevel()
        {
            return CurrentLevel;
        }

        public int GetCardCnt(CardAsset card)
        {
            return card_inventory.GetCardAmountInInventory(card);
        }

        /// <summary>
        /// Every copy held counts toward an upgrade.
        /// </summary>
        public int GetCardCntForUpgrade(CardAsset card)
        {
            return GetCardCnt(card);
        }

        /// <summary>
        /// True for a held card that has a next level, the cards whose upgrade progress is shown.
        /// </summary>
        public bool HasUpgradeDetailsForCard(CardAsset card)
        {
            return GetCardCnt(card) > 0 && StaticDataManager.Instance.GetCardsTableData.GetNextUpgradeForCard(card) != MultiAssetRoot.INVALID_ID;
        }

        /// <summary>
        /// The ability's bonuses at the player's level; null when none applies.
        /// </summary>
        public AbilityUpgrade GetAbilityUpgrade(int abilityId)
        {
            return StaticDataManager.Instance.GetAbilityUpgradeTableData.GetAbilityUpgrade(abilityId, CurrentLevel);
        }

        public AbilityUpgrade GetAbilityUpgradePreviousLevel(int abilityId)
        {
            return StaticDataManager.Instance.GetAbilityUpgradeTableData.GetAbilityUpgrade(abilityId, CurrentLevel - 1);
        }

        /// <summary>
        /// Whether the player holds at least the reward's count of its card, ability or product.
        /// </summary>
        public bool HasItemsInInventory(Reward reward)
        {
            switch (reward.type)
            {
                case RewardType.CARD:
                    return reward.obj != null && GetCardCnt((CardAsset)reward.obj) >= reward.count;
                case RewardType.ABILITY:
                    return reward.obj != null && ability_inventory.GetEntityAmount(((CardAsset)reward.obj).id) >= reward.count;
                case RewardType.PRODUCT:
                    return reward.obj != null && currency_inventory.GetEntityAmount((ProductAsset)reward.obj) >= reward.count;
                default:
                    return false;
            }
        }

        public bool HasItemsInInventory(ServerReward reward)
        {
            return HasItemsInInventory((Reward)reward);
        }

        /// <summary>
        /// Takes the reward's count away (a cost paid); false, taking nothing, when the player
        /// holds less.
        /// </summary>
        public bool RemoveReward(Reward reward)
        {
            if (!HasItemsInInventory(reward))
            {
                return false;
            }
            switch (reward.type)
            {
                case RewardType.CARD:
                    card_inventory.RemoveEntityOfId(((CardAsset)reward.obj).id, reward.count);
                    break;
                case RewardType.ABILITY:
                    ability_inventory.RemoveEntityOfId(((CardAsset)reward.obj).id, reward.count);
                    break;
                case RewardType.PRODUCT:
                    currency_inventory.RemoveEntityOfId((ProductAsset)reward.obj, reward.count);
                    break;
            }
            return true;
        }

        public bool RemoveReward(ServerReward reward)
        {
            return RemoveReward((Reward)reward);
        }

        /// <summary>
        /// Adds rewards the server has granted. Boxes are opened later, decks and progress come
        /// from the server, so those add nothing here.
        /// </summary>
        public void GiveRewards(List<Reward> rewards)
        {
            foreach (Reward reward in rewards)
            {
                switch (reward.type)
                {
                    case RewardType.CARD:
                        if (reward.obj != null)
                            card_inventory.AddEntity(((CardAsset)reward.obj).id, reward.count);
                        break;
                    case RewardType.ABILITY:
                        if (reward.obj != null)
                            ability_inventory.AddEntity(((CardAsset)reward.obj).id, reward.count);
                        break;
                    case RewardType.PRODUCT:
                        if (reward.obj != null && !reward.isBox)
                            currency_inventory.AddEntity((ProductAsset)reward.obj, reward.count);
                        break;
                    case RewardType.XP:
                        CurrentXp += reward.count;
                        break;
                }
            }
        }

        /// <summary>
        /// Gives the rewards of a bought shop offer.
        /// </summary>
        public void TransferRewards(ShopServer shopServer)
        {
            GiveRewards(shopServer.rewards.ConvertAll(x => (Reward)x));
        }
    }
}
