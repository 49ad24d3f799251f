/*
 * Defines a numbering for thirty achievements, held at contiguous values from 0 to 29. MAX equals
 * the number of entries, so it can size an array with one slot for each achievement.
 */
namespace DALSATIX.SteamFacade
{
    public enum ACH_INDEX
    {
        ACH_TREASURE_SEEKER = 0,
        ACH_TOMB_LOOTER = 1,
        ACH_LAURA_WHO = 2,
        ACH_DINO_BEST_FRIEND = 3,
        ACH_QUICK_NOT_SO_DEAD = 4,
        ACH_LUMBERJACK_SAM = 5,
        ACH_GETTING_SERIOUS = 6,
        ACH_SPEED_RUNNER = 7,
        ACH_GUN_COLLECTOR = 8,
        ACH_GUN_AFICIONADO = 9,
        ACH_QUAD_POWER = 10,
        ACH_MAN_WITH_GOLDEN_GUNS = 11,
        ACH_GOLDEN_BOY = 12,
        ACH_SERIOUSLY_TOUGH = 13,
        ACH_SERIOUSLY_NUTS = 14,
        ACH_SERIOUSLY_UNSTOPPABLE = 15,
        ACH_UNFLINCHING_SAM = 16,
        ACH_UNTOUCHABLE_SAM = 17,
        ACH_TIMELINE_CORRECTION = 18,
        ACH_SKELETONS_IN_CLOSET = 19,
        ACH_RED_LIGHT_RENDEZVOUS = 20,
        ACH_I_HEARD_YOU_LIKE_PARALLAX = 21,
        ACH_GNAAR_BODYS_FOOL = 22,
        ACH_CEILING_SLAUGHTER = 23,
        ACH_TEMPLETONS_BUDDY = 24,
        ACH_TIME_TO_EAT_THE_DOUGHNUTS = 25,
        ACH_WHITE_MEN_CAN_JUMP = 26,
        ACH_FULLY_STACKED = 27,
        ACH_EXTERMINATOR_SAM = 28,
        ACH_PERFECTLY_PERFECT = 29,
        /// <summary>
        /// Keep MAX last and equal to the entry count. Add new entries just before it with the next
        /// value, so the numbering stays contiguous from zero.
        /// </summary>
        MAX = 30
    }
}
