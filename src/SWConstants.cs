/*
 * Holds compile-time string constants for store pages and for achievement and leaderboard IDs,
 * grouped first by store or game service and then by kind. Each store class has the same three URL
 * names, and each service has the same achievement and leaderboard names, so calling code can pick
 * the class for its platform and reuse one member name. Because these are const fields, their
 * values are copied into calling code at compile time, so an edit takes effect only once callers
 * are rebuilt.
 */
using UnityEngine;

public class SWConstants
{
    //Links to Stores of all apps this could be used in (Space, Fleet, Air)

    public class StoreLinks
    {
        public class Amazon
        {
            public const string urlFleetBattle = "amzn://apps/android?p=de.nordero.fleetbattle";
            public const string urlAirBattle = "amzn://apps/android?p=de.nordero.airbattle";
            public const string urlSpaceBattle = "amzn://apps/android?p=de.nordero.spacebattle";
        }
        /// <summary>
        /// Unlike the other two stores, these are plain https addresses, so a browser can open them
        /// as well as the store app.
        /// </summary>
        public class GooglePlay
        {
            public const string urlFleetBattle = "https://play.google.com/store/apps/details?id=de.prinoro.fleetbattle";
            public const string urlAirBattle = "https://play.google.com/store/apps/details?id=de.nordero.airbattle";
            public const string urlSpaceBattle = "https://play.google.com/store/apps/details?id=de.nordero.spacebattle";
        }
        public class Apple
        {
            public const string urlFleetBattle = "itms-apps://itunes.apple.com/app/idAPPLE_APP_ID_FLEET_BATTLE";
            public const string urlAirBattle = "itms-apps://itunes.apple.com/app/idAPPLE_APP_ID_AIR_BATTLE";
            public const string urlSpaceBattle = "itms-apps://itunes.apple.com/app/idAPPLE_APP_ID_SPACE_BATTLE";
        }
    }

    //Achievements and Leaderboards

    public class AmazonGameCircle
    {
        /// <summary>
        /// The 15 achievement names here match GooglePlayService.Achievements and
        /// AppleGameCenter.Achievements one for one, so a new achievement needs a constant under
        /// the same name in all three for code that switches service by class to compile.
        /// </summary>
        public class Achievements
        {
            /// <summary>
            /// The first ten values match AppleGameCenter.Achievements string for string, but each
            /// is a separate constant, so editing one class leaves the other unchanged.
            /// </summary>
            public const string firstKillBattleship = "fleetbattle_ach_dfb";
            public const string firstKillCarrier = "fleetbattle_ach_flc";
            public const string firstKillCruiser = "fleetbattle_ach_dfc";
            public const string firstKillDestroyer = "fleetbattle_ach_dfd";
            public const string firstKillPatrolBoat = "fleetbattle_ach_dfp";
            public const string firstKillSubmarine = "fleetbattle_ach_dfs";
            public const string firstShotFirstHit = "fleetbattle_ach_fsh";
            public const string twentyMisses = "fleetbattle_ach_20nh";
            public const string wonNoShipLost = "fleetbattle_ach_bos";
            public const string lostNoEnemyShipSunk = "fleetbattle_ach_ph";
            public const string winOnlineBattles1 = "TODO";
            public const string winOnlineBattles2 = "TODO";
            public const string winOnlineBattles3 = "TODO";
            public const string winOnlineBattles4 = "TODO";
            public const string fairPlayer = "TODO";
        }
        public class Leaderboards
        {
            /// <summary>
            /// Same string as AppleGameCenter.Leaderboards.highscore, held as its own constant.
            /// </summary>
            public const string highscore = "fleetbattle_lb_highscore";
        }
    }
    
    /// <summary>
    /// Member names mirror the Amazon and Apple classes so the same achievement can be named on
    /// every service.
    /// </summary>
    public class GooglePlayService
    {
        public class Achievements
        {
            public const string firstKillBattleship = "GPGS_ACHIEVEMENT_ID_FIRST_KILL_BATTLESHIP";
            public const string firstKillCarrier = "GPGS_ACHIEVEMENT_ID_FIRST_KILL_CARRIER";
            public const string firstKillCruiser = "GPGS_ACHIEVEMENT_ID_FIRST_KILL_CRUISER";
            public const string firstKillDestroyer = "GPGS_ACHIEVEMENT_ID_FIRST_KILL_DESTROYER";
            public const string firstKillPatrolBoat = "GPGS_ACHIEVEMENT_ID_FIRST_KILL_PATROL_BOAT";
            public const string firstKillSubmarine = "GPGS_ACHIEVEMENT_ID_FIRST_KILL_SUBMARINE";
            public const string firstShotFirstHit = "GPGS_ACHIEVEMENT_ID_FIRST_SHOT_FIRST_HIT";
            public const string twentyMisses = "GPGS_ACHIEVEMENT_ID_TWENTY_MISSES";
            public const string wonNoShipLost = "GPGS_ACHIEVEMENT_ID_WON_NO_SHIP_LOST";
            public const string lostNoEnemyShipSunk = "GPGS_ACHIEVEMENT_ID_LOST_NO_ENEMY_SHIP_SUNK";
            public const string winOnlineBattles1 = "GPGS_ACHIEVEMENT_ID_WIN_ONLINE_BATTLES_1";
            public const string winOnlineBattles2 = "GPGS_ACHIEVEMENT_ID_WIN_ONLINE_BATTLES_2";
            public const string winOnlineBattles3 = "GPGS_ACHIEVEMENT_ID_WIN_ONLINE_BATTLES_3";
            public const string winOnlineBattles4 = "GPGS_ACHIEVEMENT_ID_WIN_ONLINE_BATTLES_4";
            public const string fairPlayer = "GPGS_ACHIEVEMENT_ID_FAIR_PLAYER";
        }
        public class Leaderboards
        {
            public const string highscore = "GPGS_LEADERBOARD_ID_HIGHSCORE";
        }
    }
    /// <summary>
    /// The first ten achievements and the highscore leaderboard reuse the Amazon strings, while the
    /// four online-win tiers and fairPlayer have values of their own.
    /// </summary>
    public class AppleGameCenter
    {
        public class Achievements
        {
            public const string firstKillBattleship = "fleetbattle_ach_dfb";
            public const string firstKillCarrier = "fleetbattle_ach_flc";
            public const string firstKillCruiser = "fleetbattle_ach_dfc";
            public const string firstKillDestroyer = "fleetbattle_ach_dfd";
            public const string firstKillPatrolBoat = "fleetbattle_ach_dfp";
            public const string firstKillSubmarine = "fleetbattle_ach_dfs";
            public const string firstShotFirstHit = "fleetbattle_ach_fsh";
            public const string twentyMisses = "fleetbattle_ach_20nh";
            public const string wonNoShipLost = "fleetbattle_ach_bos";
            public const string lostNoEnemyShipSunk = "fleetbattle_ach_ph";
            /// <summary>
            /// The four online-win IDs differ only in their trailing digit, 1 to 4, matching the
            /// number in each constant name.
            /// </summary>
            public const string winOnlineBattles1 = "fleetbattle_ach_owir1";
            public const string winOnlineBattles2 = "fleetbattle_ach_owir2";
            public const string winOnlineBattles3 = "fleetbattle_ach_owir3";
            public const string winOnlineBattles4 = "fleetbattle_ach_owir4";
            public const string fairPlayer = "fleetbattle_ach_fp";
        }
        public class Leaderboards
        {
            public const string highscore = "fleetbattle_lb_highscore";
        }
    }
}
