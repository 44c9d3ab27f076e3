/*
 * Holds fixed game-wide numbers: costs, name-length and membership limits, and radii for game
 * objects and projectiles.
 */
namespace JalbeVia
{
    public static class GameConstants
    {
        public const int Change_Name_Cost = 10;
        public const int Create_Guild_Cost = 1000;
        public const int Max_Name_Length = 10;
        public const int Unlock_Chest_Cost = 400;
        public const int Max_Guild_Members = 80;
        public const int Max_Dominion_Players = 60;
        public const int Max_Guild_Name_Length = 10;
        public const int Essence_Slot_Cost = 1000;

        /// <summary>
        /// Const values are copied into the code that uses them at compile time. A change here
        /// reaches other assemblies only when they are rebuilt.
        /// </summary>
        public const float GameObjectRadius = 0.25f;
        public const float ProjectileRadius = 0.2f;

    }
}
