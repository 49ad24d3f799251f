/*
 * Describes each achievement by its position. Three static tables hold the platform API name, the
 * localized display name and the description, and entry i of each table belongs to the same
 * achievement. SteamStuff.PostLoad copies entry i of all three tables into the i-th element of its
 * 30-element array, so each table must keep at least 30 entries in the same order. The instance
 * fields hold one achievement's copied text, its index, an achieved flag and two textures.
 */
using Microsoft.Xna.Framework.Graphics;

namespace DALSATIX.SteamFacade
{
    //An Achievement's definition that will be implemented in multiple stages of file.
    public struct Achievement
    {
        /// <summary>
        /// Thirty API names. Position alone links each name to its display text and description, so
        /// inserting or reordering an entry shifts every later achievement.
        /// </summary>
        public static string[] apiNames = {
                "ACH_TREASURE_SEEKER", "ACH_TOMB_LOOTER", "ACH_LAURA_WHO",
                "ACH_DINO_BEST_FRIEND", "ACH_QUICK_NOT_SO_DEAD", 
                "ACH_LUMBERJACK_SAM", "ACH_GETTING_SERIOUS",
                
                "ACH_SPEED_RUNNER", "ACH_GUN_COLLECTOR","ACH_GUN_AFICIONADO",
                "ACH_QUAD_POWER", "ACH_MAN_WITH_GOLDEN_GUNS",
                "ACH_GOLDEN_BOY", "ACH_SERIOUSLY_TOUGH",
                "ACH_SERIOUSLY_NUTS","ACH_SERIOUSLY_UNSTOPPABLE",
                "ACH_UNFLINCHING_SAM",
                
                "ACH_UNTOUCHABLE_SAM","ACH_TIMELINE_CORRECTION",
                "ACH_SKELETONS_IN_CLOSET","ACH_RED_LIGHT_RENDEZVOUS",
                "ACH_I_HEARD_YOU_LIKE_PARALLAX",
                "ACH_GNAAR_BODYS_FOOL","ACH_CEILING_SLAUGHTER",
                "ACH_TEMPLETONS_BUDDY", 
                "ACH_TIME_TO_EAT_THE_DOUGHNUTS",
                "ACH_WHITE_MEN_CAN_JUMP", 
                "ACH_FULLY_STACKED",
                "ACH_EXTERMINATOR_SAM",
                "ACH_PERFECTLY_PERFECT" };

        /// <summary>
        /// The extra Ach4_Additional string sits at position 4, so from position 5 on the
        /// ExtraStrings suffix equals the position. For example, position 3 is Ach4 with
        /// "ACH_DINO_BEST_FRIEND", position 4 is Ach4_Additional with "ACH_QUICK_NOT_SO_DEAD", and
        /// position 5 is Ach5 with "ACH_LUMBERJACK_SAM".
        /// </summary>
        public static string[] displayNames = {
                GameClasses.ExtraStrings.Ach1, GameClasses.ExtraStrings.Ach2, GameClasses.ExtraStrings.Ach3, 
                GameClasses.ExtraStrings.Ach4, GameClasses.ExtraStrings.Ach4_Additional, 
                GameClasses.ExtraStrings.Ach5, GameClasses.ExtraStrings.Ach6,
                
                GameClasses.ExtraStrings.Ach7, GameClasses.ExtraStrings.Ach8, GameClasses.ExtraStrings.Ach9, 
                GameClasses.ExtraStrings.Ach10, GameClasses.ExtraStrings.Ach11,
                GameClasses.ExtraStrings.Ach12, GameClasses.ExtraStrings.Ach13, 
                GameClasses.ExtraStrings.Ach14, GameClasses.ExtraStrings.Ach15, 
                GameClasses.ExtraStrings.Ach16,
                
                GameClasses.ExtraStrings.Ach17, GameClasses.ExtraStrings.Ach18, 
                GameClasses.ExtraStrings.Ach19, GameClasses.ExtraStrings.Ach20, 
                GameClasses.ExtraStrings.Ach21, GameClasses.ExtraStrings.Ach22,
                GameClasses.ExtraStrings.Ach23, GameClasses.ExtraStrings.Ach24,
                GameClasses.ExtraStrings.Ach25, GameClasses.ExtraStrings.Ach26, 
                GameClasses.ExtraStrings.Ach27, GameClasses.ExtraStrings.Ach28,
                GameClasses.ExtraStrings.Ach29 };

        /// <summary>
        /// Keeps the same order as displayNames, including Ach4_Additional_Desc at position 4.
        /// </summary>
        public static string[] descriptions = {
                GameClasses.ExtraStrings.Ach1Desc, GameClasses.ExtraStrings.Ach2Desc, GameClasses.ExtraStrings.Ach3Desc, 
                GameClasses.ExtraStrings.Ach4Desc, GameClasses.ExtraStrings.Ach4_Additional_Desc, 
                GameClasses.ExtraStrings.Ach5Desc, GameClasses.ExtraStrings.Ach6Desc,
                
                GameClasses.ExtraStrings.Ach7Desc, GameClasses.ExtraStrings.Ach8Desc, GameClasses.ExtraStrings.Ach9Desc, 
                GameClasses.ExtraStrings.Ach10Desc, GameClasses.ExtraStrings.Ach11Desc, GameClasses.ExtraStrings.Ach12Desc, 
                GameClasses.ExtraStrings.Ach13Desc, 
                GameClasses.ExtraStrings.Ach14Desc, GameClasses.ExtraStrings.Ach15Desc, 
                GameClasses.ExtraStrings.Ach16Desc,
                
                GameClasses.ExtraStrings.Ach17Desc, GameClasses.ExtraStrings.Ach18Desc, 
                GameClasses.ExtraStrings.Ach19Desc, GameClasses.ExtraStrings.Ach20Desc, GameClasses.ExtraStrings.Ach21Desc, 
                GameClasses.ExtraStrings.Ach22Desc, GameClasses.ExtraStrings.Ach23Desc, GameClasses.ExtraStrings.Ach24Desc, 
                GameClasses.ExtraStrings.Ach25Desc, GameClasses.ExtraStrings.Ach26Desc, GameClasses.ExtraStrings.Ach27Desc, 
                GameClasses.ExtraStrings.Ach28Desc,
                GameClasses.ExtraStrings.Ach29Desc };

        /// <summary>
        /// SteamStuff.PostLoad sets this to the array position cast to ACH_INDEX, so it matches the
        /// index used to read the three tables.
        /// </summary>
        public ACH_INDEX achIndex;

        public string apiName;
        public string displayName;
        public string description;

        /// <summary>
        /// As a struct field it stays false until something assigns it.
        /// </summary>
        public bool achieved;

        public Texture2D displayImageOn;
        public Texture2D displayImageOff;
    }
}
