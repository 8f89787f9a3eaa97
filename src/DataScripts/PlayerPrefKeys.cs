/*
 * Constant key strings for saved player values; the two methods build a separate key for each
 * StoreItemType by appending the enum value's name, such as "PurchasedStoreItems_" plus that name.
 */
using GameUI;

namespace DataScripts {
    public struct PlayerPrefKeys {
        public const string CurrentSeason = "CurrentSeason";
        public const string CurrentStage = "CurrentStage";
        
        /// <summary>
        /// The stored key text is "LastPlayedBonusLevel", which differs from the constant's name.
        /// </summary>
        public const string LastPlayedBonusLevelSeason = "LastPlayedBonusLevel";
        
        public const string Nickname = "Nickname";
        
        public const string AiPower = "AiPower";
        public const string GoldCount = "GoldCount";
        
        public const string CompletedLevels = "CompletedLevels";

        public const string AiStartValueTaken = "AiStartValueTaken";

        public static string PurchasedStoreItems(StoreItemType itemType) => $"PurchasedStoreItems_{itemType}";

	    public static string StoreItemInUse(StoreItemType itemType) => $"StoreItemInUse_{itemType}";
    }
}
