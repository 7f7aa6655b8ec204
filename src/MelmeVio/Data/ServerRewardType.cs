/*
 * Reward kinds with explicit codes 1 to 17; Unknown is -1 and no member is zero.
 */
namespace MelmeVio.Data
{
    public enum ServerRewardType
    {
        /// <summary>
        /// default(ServerRewardType) is 0, which names no member, so an unset field does not read
        /// as Unknown.
        /// </summary>
        Unknown = -1,
        Currency = 1,
        Card = 2,
        Hero = 3,
        Pack = 4,
        Item = 5,
        Deck = 6,
        Xp = 7,
        Ability = 8,
        Quest = 9,
        Scenario = 10,
        ScenarioBattle = 11,
        Avatar = 12,
        SpecialItem = 13,
        GachaBox = 14,
        GoldCurrency = 15,
        DiamondCurrency = 16,
		Energy = 17
    }
}
