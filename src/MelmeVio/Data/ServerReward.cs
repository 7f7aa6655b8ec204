/*
 * Turns rewards and costs as the server sends them into the client's Reward objects. The explicit
 * cast keeps the server's count and id, picks a RewardType from the server type, and looks up the
 * client object the reward refers to. Cards and abilities come from CardManager. Currencies,
 * items, avatars and special items go through their table and then the product assets, and boxes
 * go through the gacha table. ServerRewardsEnv wraps a plain list so an opened box's rewards can
 * be walked with foreach.
 */
using System;
using System.Collections.Generic;

namespace MelmeVio.Data
{
    /// <summary>
    /// A reward (or a cost) as the server gives it: count of the thing referenceId names in the
    /// table of its type. Unknown means none, e.g. a free deal's cost.
    /// </summary>
    [Serializable]
    public class ServerReward
    {
        /// <summary>
        /// An Unknown type falls to the cast's default branch, giving RewardType.NONE.
        /// </summary>
        public ServerRewardType type = ServerRewardType.Unknown;
        public int referenceId;
        public int count;

        /// <summary>
        /// All three of these types cast to a PRODUCT reward found in the currencies table.
        /// </summary>
        public bool IsServerRewardOfTypeCurrency()
        {
            return type == ServerRewardType.Currency || type == ServerRewardType.GoldCurrency || type == ServerRewardType.DiamondCurrency;
        }

        /// <summary>
        /// The reward with the client's object for it: the card, the ability, or the ProductAsset
        /// of a currency, item, avatar, special item or box. Types the client keeps nothing of
        /// (energy, packs, quests) become RewardType.NONE.
        /// </summary>
        public static explicit operator Reward(ServerReward serverReward)
        {
            // Id and count are copied before the switch; the gold and diamond branches then
            // overwrite referenceId.
            Reward reward = new Reward();
            reward.referenceId = serverReward.referenceId;
            reward.count = serverReward.count;
            StaticDataManager tables = StaticDataManager.Instance;
            switch (serverReward.type)
            {
                case ServerRewardType.Card:
                    reward.type = RewardType.CARD;
                    reward.obj = CardManager.Instance.FindAvailableCard(serverReward.referenceId);
                    break;
                // Hero and Ability both become ABILITY rewards, looked up as characters.
                case ServerRewardType.Hero:
                case ServerRewardType.Ability:
                    reward.type = RewardType.ABILITY;
                    reward.obj = CardManager.Instance.FindAvailableCharacter(serverReward.referenceId);
                    break;
                case ServerRewardType.Currency:
                    reward.type = RewardType.PRODUCT;
                    reward.obj = FindProduct(tables.GetCurrenciesTableData, serverReward.referenceId);
                    break;
                case ServerRewardType.GoldCurrency:
                    reward.type = RewardType.PRODUCT;
                    // The server's referenceId is not used here. For example, GoldCurrency with
                    // count 50 yields referenceId = GetItemGoldServerId and count 50, so the id
                    // the reward carries matches the currencies table row it was found with.
                    reward.referenceId = SystemSettings.Instance.GetItemGoldServerId;
                    reward.obj = FindProduct(tables.GetCurrenciesTableData, reward.referenceId);
                    break;
                case ServerRewardType.DiamondCurrency:
                    reward.type = RewardType.PRODUCT;
                    reward.referenceId = SystemSettings.Instance.GetItemDiamondServerId;
                    reward.obj = FindProduct(tables.GetCurrenciesTableData, reward.referenceId);
                    break;
                case ServerRewardType.Item:
                    reward.type = RewardType.PRODUCT;
                    reward.obj = FindProduct(tables.GetItemsTableData, serverReward.referenceId);
                    break;
                case ServerRewardType.Avatar:
                    reward.type = RewardType.PRODUCT;
                    reward.obj = FindProduct(tables.GetAvatarsTableData, serverReward.referenceId);
                    break;
                case ServerRewardType.SpecialItem:
                    reward.type = RewardType.PRODUCT;
                    reward.obj = FindProduct(tables.GetSpecialUserItemsTableData, serverReward.referenceId);
                    break;
                case ServerRewardType.GachaBox:
                    reward.type = RewardType.PRODUCT;
                    // isBox makes Inventory.GiveRewards skip this product rather than adding it as
                    // currency.
                    reward.isBox = true;
                    reward.obj = tables.GetGachaBoxTableData.GetProductAssetForGacha(serverReward.referenceId);
                    break;
                // Deck, Xp, Scenario and ScenarioBattle get a type but no object; for Xp,
                // GiveRewards adds count to CurrentXp.
                case ServerRewardType.Deck:
                    reward.type = RewardType.DECK;
                    break;
                case ServerRewardType.Xp:
                    reward.type = RewardType.XP;
                    break;
                case ServerRewardType.Scenario:
                    reward.type = RewardType.SCENARIO;
                    break;
                case ServerRewardType.ScenarioBattle:
                    reward.type = RewardType.SCENARIO_BATTLE;
                    break;
                default:
                    reward.type = RewardType.NONE;
                    break;
            }
            return reward;
        }

        /// <summary>
        /// Two lookups: the table maps the id to a resource path, and the product assets are then
        /// searched by that path.
        /// </summary>
        static ProductAsset FindProduct(ProductsCollection table, int id)
        {
            return LevelManager.Instance.productsAsset.FindProductById(table.GetResourcePathForProduct(id));
        }
    }

    /// <summary>
    /// The rewards of an opened box. foreach walks them.
    /// </summary>
    [Serializable]
    public class ServerRewardsEnv
    {
        public List<ServerReward> rewards = new List<ServerReward>();

        /// <summary>
        /// Returning the list's enumerator lets foreach walk a ServerRewardsEnv directly, without
        /// reaching into rewards.
        /// </summary>
        public List<ServerReward>.Enumerator GetEnumerator()
        {
            return rewards.GetEnumerator();
        }
    }
}
