/*
 * Group values are single distinct bits, so several groups can be combined in one mask.
 */
namespace PELDENOR.AssetBundles
{
    public enum AssetBundlesGroupsTypes
    {
        /// <summary>
        /// UNASSIGNED is -1, whose bits are all set, so ANDing it with any group gives a nonzero
        /// result.
        /// </summary>
        UNASSIGNED = -1,

        MANDATORY = 1 << 0,
        ON_DEMAND_MENUS = 1 << 1,

        ON_DEMAND_NEUTRALS = 1 << 2,
        ON_DEMAND_AGENCY = 1 << 3,
        ON_DEMAND_CHURCH = 1 << 4,
        ON_DEMAND_THE_CULT = 1 << 5,
        ON_DEMAND_UNIT = 1 << 6,

        IGNORED_GENERIC = 1 << 9,

        MAX = 1025
    }
}
