/*
 * Holds only experience constants, grouped by enemy kind and by the region or tier prefix in each
 * name. Within each kind the values form a chain: each Exp equals the previous Exp plus the
 * current Increase. For minion kinds each Increase is the previous Increase plus an Increment,
 * while the boss kinds double instead. The later named tiers continue every chain from the
 * Mountain values.
 */
namespace JalbeVia.Data.Entities
{
    public class Experience
    {
        /// <summary>
        /// Minion chain: Increase goes 5, 10, 15, 20, 25 in steps of Minion_Increment (5), and Exp
        /// goes 10, 15, 25, 40, 60, 85, each the previous Exp plus the next Increase, e.g. Savanna
        /// 25 + 15 = 40.
        /// </summary>
        public const int Base_Minion_Exp = 10;
        public const int Base_Minion_Increase = 5;

        public const int Minion_Increment = 5;

        public const int Central_Serenity_Minion_Exp = 10;

        public const int Fungal_Forest_Minion_Increase = 5;
        public const int Fungal_Forest_Minion_Exp = 15;

        public const int The_Jungle_Minion_Increase = 10;
        public const int The_Jungle_Minion_Exp = 25;

        public const int Savanna_Minion_Increase = 15;
        public const int Savanna_Minion_Exp = 40;

        public const int Thicket_Minion_Increase = 20;
        public const int Thicket_Minion_Exp = 60;

        public const int Mountain_Minion_Increase = 25;
        public const int Mountain_Minion_Exp = 85;

        /// <summary>
        /// Greater minion chain, same rule with Greater_Minion_Increment 10: Increase 10, 20, 30,
        /// 40, 50 and Exp 25, 35, 55, 85, 125, 175, e.g. Thicket 85 + 40 = 125.
        /// </summary>
        public const int Base_Greater_Minion_Exp = 25;
        public const int Base_Greater_Minion_Increase = 10;

        public const int Greater_Minion_Increment = 10;

        public const int Central_Serenity_Greater_Minion_Exp = 25;

        public const int Fungal_Forest_Greater_Minion_Increase = 10;
        public const int Fungal_Forest_Greater_Minion_Exp = 35;

        public const int The_Jungle_Greater_Minion_Increase = 20;
        public const int The_Jungle_Greater_Minion_Exp = 55;

        public const int Savanna_Greater_Minion_Increase = 30;
        public const int Savanna_Greater_Minion_Exp = 85;

        public const int Thicket_Greater_Minion_Increase = 40;
        public const int Thicket_Greater_Minion_Exp = 125;

        public const int Mountain_Greater_Minion_Increase = 50;
        public const int Mountain_Greater_Minion_Exp = 175;

        /// <summary>
        /// Dungeon minion chain with step 20: Increase 20 up to 100 and Exp 20, 40, 80, 140, 220,
        /// 320, e.g. Mountain 220 + 100 = 320.
        /// </summary>
        public const int Base_Dungeon_Minion_Exp = 20;
        public const int Base_Dungeon_Minion_Increase = 20;

        public const int Dungeon_Minion_Increment = 20;

        public const int Central_Serenity_Dungeon_Minion_Exp = 20;

        public const int Fungal_Forest_Dungeon_Minion_Increase = 20;
        public const int Fungal_Forest_Dungeon_Minion_Exp = 40;

        public const int The_Jungle_Dungeon_Minion_Increase = 40;
        public const int The_Jungle_Dungeon_Minion_Exp = 80;

        public const int Savanna_Dungeon_Minion_Increase = 60;
        public const int Savanna_Dungeon_Minion_Exp = 140;

        public const int Thicket_Dungeon_Minion_Increase = 80;
        public const int Thicket_Dungeon_Minion_Exp = 220;

        public const int Mountain_Dungeon_Minion_Increase = 100;
        public const int Mountain_Dungeon_Minion_Exp = 320;


        /// <summary>
        /// Dungeon greater minion chain with step 50: Increase 50 up to 250 and Exp 50, 100, 200,
        /// 350, 550, 800.
        /// </summary>
        public const int Base_Dungeon_Greater_Minion_Exp = 50;
        public const int Base_Dungeon_Greater_Minion_Increase = 50;

        public const int Dungeon_Greater_Minion_Increment = 50;

        public const int Central_Serenity_Dungeon_Greater_Minion_Exp = 50;

        public const int Fungal_Forest_Dungeon_Greater_Minion_Increase = 50;
        public const int Fungal_Forest_Dungeon_Greater_Minion_Exp = 100;

        public const int The_Jungle_Dungeon_Greater_Minion_Increase = 100;
        public const int The_Jungle_Dungeon_Greater_Minion_Exp = 200;

        public const int Savanna_Dungeon_Greater_Minion_Increase = 150;
        public const int Savanna_Dungeon_Greater_Minion_Exp = 350;

        public const int Thicket_Dungeon_Greater_Minion_Increase = 200;
        public const int Thicket_Dungeon_Greater_Minion_Exp = 550;

        public const int Mountain_Dungeon_Greater_Minion_Increase = 250;
        public const int Mountain_Dungeon_Greater_Minion_Exp = 800;

        /// <summary>
        /// In this chain Dungeon_Boss_Increment (2) acts as a factor, not a step: each Exp is twice
        /// the previous one and each Increase equals the previous Exp, so 180, 360, 720 up to
        /// Mountain 5760.
        /// </summary>
        public const int Base_Dungeon_Boss_Exp = 180;
        public const int Base_Dungeon_Boss_Increase = 180;

        public const int Dungeon_Boss_Increment = 2;

        public const int Central_Serenity_Dungeon_Boss_Exp = 180;

        public const int Fungal_Forest_Dungeon_Boss_Increase = 180;
        public const int Fungal_Forest_Dungeon_Boss_Exp = 360;

        public const int The_Jungle_Dungeon_Boss_Increase = 360;
        public const int The_Jungle_Dungeon_Boss_Exp = 720;

        public const int Savanna_Dungeon_Boss_Increase = 720;
        public const int Savanna_Dungeon_Boss_Exp = 1440;

        public const int Thicket_Dungeon_Boss_Increase = 1440;
        public const int Thicket_Dungeon_Boss_Exp = 2880;

        public const int Mountain_Dungeon_Boss_Increase = 2880;
        public const int Mountain_Dungeon_Boss_Exp = 5760;

        /// <summary>
        /// The named tiers continue each chain past Mountain, each with its own Increment added to
        /// the prior Increase: Experienced_Minion_Increase is Mountain's 25 + 10 = 35 and its Exp
        /// 85 + 35 = 120; the greater minion gives 50 + 15 = 65 and 175 + 65 = 240.
        /// </summary>
        public const int Experienced_Minion_Increment = 10;
        public const int Experienced_Minion_Increase = 35;
        public const int Experienced_Minion_Exp = 120;

        public const int Experienced_Greater_Minion_Increment = 15;
        public const int Experienced_Greater_Minion_Increase = 65;
        public const int Experienced_Greater_Minion_Exp = 240;

        /// <summary>
        /// Dungeon minion continues from Mountain's 100 and 320: 100 + 25 = 125, then 320 + 125 =
        /// 445.
        /// </summary>
        public const int Experienced_Dungeon_Minion_Increment = 25;
        public const int Experienced_Dungeon_Minion_Increase = 125;
        public const int Experienced_Dungeon_Minion_Exp = 445;

        public const int Experienced_Dungeon_Greater_Minion_Increment = 55;
        public const int Experienced_Dungeon_Greater_Minion_Increase = 305;
        public const int Experienced_Dungeon_Greater_Minion_Exp = 1105;

        /// <summary>
        /// The dungeon boss keeps doubling: Increase takes Mountain's Exp 5760, and Exp becomes
        /// 11520.
        /// </summary>
        public const int Experienced_Dungeon_Boss_Increment = 2;
        public const int Experienced_Dungeon_Boss_Increase = 5760;
        public const int Experienced_Dungeon_Boss_Exp = 11520;

        /// <summary>
        /// Advanced builds on Experienced the same way: minion Increase 35 + 20 = 55 and Exp 120 +
        /// 55 = 175; dungeon greater minion 305 + 65 = 370 and 1105 + 370 = 1475.
        /// </summary>
        public const int Advanced_Minion_Increment = 20;
        public const int Advanced_Minion_Increase = 55;
        public const int Advanced_Minion_Exp = 175;

        public const int Advanced_Greater_Minion_Increment = 25;
        public const int Advanced_Greater_Minion_Increase = 90;
        public const int Advanced_Greater_Minion_Exp = 330;

        public const int Advanced_Dungeon_Minion_Increment = 35;
        public const int Advanced_Dungeon_Minion_Increase = 160;
        public const int Advanced_Dungeon_Minion_Exp = 605;

        public const int Advanced_Dungeon_Greater_Minion_Increment = 65;
        public const int Advanced_Dungeon_Greater_Minion_Increase = 370;
        public const int Advanced_Dungeon_Greater_Minion_Exp = 1475;

        public const int Advanced_Dungeon_Boss_Increment = 2;
        public const int Advanced_Dungeon_Boss_Increase = 11520;
        public const int Advanced_Dungeon_Boss_Exp = 23040;

        /// <summary>
        /// Expert builds on Advanced, e.g. minion 55 + 35 = 90 and 175 + 90 = 265, with the boss
        /// doubling to 46080.
        /// </summary>
        public const int Expert_Minion_Increment = 35;
        public const int Expert_Minion_Increase = 90;
        public const int Expert_Minion_Exp = 265;

        public const int Expert_Greater_Minion_Increment = 40;
        public const int Expert_Greater_Minion_Increase = 130;
        public const int Expert_Greater_Minion_Exp = 460;

        public const int Expert_Dungeon_Minion_Increment = 50;
        public const int Expert_Dungeon_Minion_Increase = 210;
        public const int Expert_Dungeon_Minion_Exp = 815;

        public const int Expert_Dungeon_Greater_Minion_Increment = 80;
        public const int Expert_Dungeon_Greater_Minion_Increase = 450;
        public const int Expert_Dungeon_Greater_Minion_Exp = 1925;

        public const int Expert_Dungeon_Boss_Increment = 2;
        public const int Expert_Dungeon_Boss_Increase = 23040;
        public const int Expert_Dungeon_Boss_Exp = 46080;

        /// <summary>
        /// Endgame closes the chains, e.g. dungeon minion 210 + 70 = 280 and 815 + 280 = 1095, with
        /// the boss at 92160.
        /// </summary>
        public const int Endgame_Minion_Increment = 55;
        public const int Endgame_Minion_Increase = 145;
        public const int Endgame_Minion_Exp = 410;

        public const int Endgame_Greater_Minion_Increment = 60;
        public const int Endgame_Greater_Minion_Increase = 190;
        public const int Endgame_Greater_Minion_Exp = 650;

        public const int Endgame_Dungeon_Minion_Increment = 70;
        public const int Endgame_Dungeon_Minion_Increase = 280;
        public const int Endgame_Dungeon_Minion_Exp = 1095;

        public const int Endgame_Dungeon_Greater_Minion_Increment = 100;
        public const int Endgame_Dungeon_Greater_Minion_Increase = 550;
        public const int Endgame_Dungeon_Greater_Minion_Exp = 2475;

        public const int Endgame_Dungeon_Boss_Increment = 2;
        public const int Endgame_Dungeon_Boss_Increase = 46080;
        public const int Endgame_Dungeon_Boss_Exp = 92160;

        /// <summary>
        /// The mini boss chain doubles like the dungeon boss, from 130 through the regions to
        /// Mountain 4160, then 8320, 16640, 33280 and 66560 across the four tiers.
        /// </summary>
        public const int Base_Mini_Boss_Exp = 130;
        public const int Base_Mini_Boss_Increase = 130;

        public const int Mini_Boss_Increment = 2;

        public const int Central_Serenity_Mini_Boss_Exp = 130;

        public const int Fungal_Forest_Mini_Boss_Increase = 130;
        public const int Fungal_Forest_Mini_Boss_Exp = 260;

        public const int The_Jungle_Mini_Boss_Increase = 260;
        public const int The_Jungle_Mini_Boss_Exp = 520;

        public const int Savanna_Mini_Boss_Increase = 520;
        public const int Savanna_Mini_Boss_Exp = 1040;

        public const int Thicket_Mini_Boss_Increase = 1040;
        public const int Thicket_Mini_Boss_Exp = 2080;

        public const int Mountain_Mini_Boss_Increase = 2080;
        public const int Mountain_Mini_Boss_Exp = 4160;

        public const int Experienced_Mini_Boss_Increment = 2;
        public const int Experienced_Mini_Boss_Increase = 4160;
        public const int Experienced_Mini_Boss_Exp = 8320;

        public const int Advanced_Mini_Boss_Increment = 2;
        public const int Advanced_Mini_Boss_Increase = 8320;
        public const int Advanced_Mini_Boss_Exp = 16640;

        public const int Expert_Mini_Boss_Increment = 2;
        public const int Expert_Mini_Boss_Increase = 16640;
        public const int Expert_Mini_Boss_Exp = 33280;

        public const int Endgame_Mini_Boss_Increment = 2;
        public const int Endgame_Mini_Boss_Increase = 33280;
        public const int Endgame_Mini_Boss_Exp = 66560;

        /// <summary>
        /// Clock_Boss_Increment, Clock_Boss_Exp and World_Boss_Exp are float, unlike the rest.
        /// Clock_Boss_Exp equals Mountain_Dungeon_Boss_Exp times Clock_Boss_Increment, 5760 × 3 =
        /// 17280. World_Boss_Exp is that times World_Boss_Increment, 17280 × 9 = 155520.
        /// </summary>
        public const float Clock_Boss_Increment = 3;
        public const float Clock_Boss_Exp = 17280;

        public const int World_Boss_Increment = 9;
        public const float World_Boss_Exp = 155520;
    }
}
