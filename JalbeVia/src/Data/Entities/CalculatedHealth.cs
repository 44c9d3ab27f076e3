/*
 * Holds hit-point constants only, with no methods, instances or state, so each value is fixed text
 * and changing one never recomputes another. Most families follow an additive chain: Base_X_Hp
 * equals the first named step's Hp, each later Hp equals the previous Hp plus that step's
 * Increase, and each Increase equals the previous Increase plus an Increment. The Dungeon_Boss and
 * Mini_Boss families instead double at each step, with each Increase equal to the previous Hp.
 * Editing one link means updating every later Increase and Hp of that family by hand to keep its
 * chain consistent.
 */
#region


#endregion

namespace JalbeVia.Data.Entities
{
    public class CalculatedHealth
    {

        /// <summary>
        /// The minion chain traced: Central_Serenity is 25 and Fungal_Forest is 25+25=50.
        /// The_Jungle's increase is 25+25=50, giving 100. Savanna's increase is 75, giving 175.
        /// Thicket's increase is 100, giving 275. Mountain's increase is 125, giving 400.
        /// </summary>
        public const int Base_Minion_Hp = 25;
        public const int Base_Minion_Increase = 25;
        public const int Minion_Increment = 25;

        public const int Central_Serenity_Minion_Hp = 25;
        public const int Fungal_Forest_Minion_Increase = 25;
        public const int Fungal_Forest_Minion_Hp = 50;
        public const int The_Jungle_Minion_Increase = 50;
        public const int The_Jungle_Minion_Hp = 100;
        public const int Savanna_Minion_Increase = 75;
        public const int Savanna_Minion_Hp = 175;
        public const int Thicket_Minion_Increase = 100;
        public const int Thicket_Minion_Hp = 275;
        public const int Mountain_Minion_Increase = 125;
        public const int Mountain_Minion_Hp = 400;

        /// <summary>
        /// Every greater-minion value from Base through Mountain is five times the matching minion
        /// value, for example 125 = 5×25, 625 = 5×125 and 2000 = 5×400.
        /// </summary>
        public const int Base_Greater_Minion_Hp = 125;
        public const int Base_Greater_Minion_Increase = 125;
        public const int Greater_Minion_Increment = 125;

        public const int Central_Serenity_Greater_Minion_Hp = 125;
        public const int Fungal_Forest_Greater_Minion_Increase = 125;
        public const int Fungal_Forest_Greater_Minion_Hp = 250;
        public const int The_Jungle_Greater_Minion_Increase = 250;
        public const int The_Jungle_Greater_Minion_Hp = 500;
        public const int Savanna_Greater_Minion_Increase = 375;
        public const int Savanna_Greater_Minion_Hp = 875;
        public const int Thicket_Greater_Minion_Increase = 500;
        public const int Thicket_Greater_Minion_Hp = 1375;
        public const int Mountain_Greater_Minion_Increase = 625;
        public const int Mountain_Greater_Minion_Hp = 2000;

        /// <summary>
        /// Every dungeon minion value, in all tiers down to Endgame, is 1.2 times the matching
        /// plain minion value, for example 30 = 1.2×25, 690 = 1.2×575 and 2640 = 1.2×2200.
        /// </summary>
        public const int Base_Dungeon_Minion_Hp = 30;
        public const int Base_Dungeon_Minion_Increase = 30;
        public const int Dungeon_Minion_Increment = 30;

        public const int Central_Serenity_Dungeon_Minion_Hp = 30;
        public const int Fungal_Forest_Dungeon_Minion_Increase = 30;
        public const int Fungal_Forest_Dungeon_Minion_Hp = 60;
        public const int The_Jungle_Dungeon_Minion_Increase = 60;
        public const int The_Jungle_Dungeon_Minion_Hp = 120;
        public const int Savanna_Dungeon_Minion_Increase = 90;
        public const int Savanna_Dungeon_Minion_Hp = 210;
        public const int Thicket_Dungeon_Minion_Increase = 120;
        public const int Thicket_Dungeon_Minion_Hp = 330;
        public const int Mountain_Dungeon_Minion_Increase = 150;
        public const int Mountain_Dungeon_Minion_Hp = 480;

        /// <summary>
        /// Dungeon greater values are likewise 1.2 times the greater-minion values, for example 150
        /// = 1.2×125, Mountain 2400 = 1.2×2000 and Endgame 11400 = 1.2×9500.
        /// </summary>
        public const int Base_Dungeon_Greater_Minion_Hp = 150;
        public const int Base_Dungeon_Greater_Minion_Increase = 150;
        public const int Dungeon_Greater_Minion_Increment = 150;

        public const int Central_Serenity_Dungeon_Greater_Minion_Hp = 150;
        public const int Fungal_Forest_Dungeon_Greater_Minion_Increase = 150;
        public const int Fungal_Forest_Dungeon_Greater_Minion_Hp = 300;
        public const int The_Jungle_Dungeon_Greater_Minion_Increase = 300;
        public const int The_Jungle_Dungeon_Greater_Minion_Hp = 600;
        public const int Savanna_Dungeon_Greater_Minion_Increase = 450;
        public const int Savanna_Dungeon_Greater_Minion_Hp = 1050;
        public const int Thicket_Dungeon_Greater_Minion_Increase = 600;
        public const int Thicket_Dungeon_Greater_Minion_Hp = 1650;
        public const int Mountain_Dungeon_Greater_Minion_Increase = 750;
        public const int Mountain_Dungeon_Greater_Minion_Hp = 2400;

        /// <summary>
        /// Here the Increment is a factor rather than an added amount. Each Increase equals the
        /// previous Hp, so each Hp is the previous Hp times 2: 1250, 2500, 5000 and so on up to
        /// Mountain 40000, then 80000, 160000, 320000 and 640000 for the Experienced through
        /// Endgame tiers.
        /// </summary>
        public const int Base_Dungeon_Boss_Hp = 1250;
        public const int Base_Dungeon_Boss_Increase = 1250;
        public const int Dungeon_Boss_Increment = 2;

        public const int Central_Serenity_Dungeon_Boss_Hp = 1250;
        public const int Fungal_Forest_Dungeon_Boss_Increase = 1250;
        public const int Fungal_Forest_Dungeon_Boss_Hp = 2500;
        public const int The_Jungle_Dungeon_Boss_Increase = 2500;
        public const int The_Jungle_Dungeon_Boss_Hp = 5000;
        public const int Savanna_Dungeon_Boss_Increase = 5000;
        public const int Savanna_Dungeon_Boss_Hp = 10000;
        public const int Thicket_Dungeon_Boss_Increase = 10000;
        public const int Thicket_Dungeon_Boss_Hp = 20000;
        public const int Mountain_Dungeon_Boss_Increase = 20000;
        public const int Mountain_Dungeon_Boss_Hp = 40000;

        /// <summary>
        /// Experienced continues the additive chains from the Mountain values. The minion Increase
        /// is 125+50=175 and its Hp is 400+175=575; the greater Increase is 625+250=875 and its Hp
        /// is 2000+875=2875.
        /// </summary>
        public const int Experienced_Minion_Increment = 50;
        public const int Experienced_Minion_Increase = 175;
        public const int Experienced_Minion_Hp = 575;
        public const int Experienced_Greater_Minion_Increment = 250;
        public const int Experienced_Greater_Minion_Increase = 875;
        public const int Experienced_Greater_Minion_Hp = 2875;

        public const int Experienced_Dungeon_Minion_Increment = 60;
        public const int Experienced_Dungeon_Minion_Increase = 210;
        public const int Experienced_Dungeon_Minion_Hp = 690;
        public const int Experienced_Dungeon_Greater_Minion_Increment = 300;
        public const int Experienced_Dungeon_Greater_Minion_Increase = 1050;
        public const int Experienced_Dungeon_Greater_Minion_Hp = 3450;

        public const int Experienced_Dungeon_Boss_Increment = 2;
        public const int Experienced_Dungeon_Boss_Increase = 40000;
        public const int Experienced_Dungeon_Boss_Hp = 80000;

        /// <summary>
        /// Advanced minion: Increment 100, Increase 175+100=275, Hp 575+275=850. Advanced greater:
        /// Increment 500, Increase 875+500=1375, Hp 2875+1375=4250.
        /// </summary>
        public const int Advanced_Minion_Increment = 100;
        public const int Advanced_Minion_Increase = 275;
        public const int Advanced_Minion_Hp = 850;
        public const int Advanced_Greater_Minion_Increment = 500;
        public const int Advanced_Greater_Minion_Increase = 1375;
        public const int Advanced_Greater_Minion_Hp = 4250;

        public const int Advanced_Dungeon_Minion_Increment = 120;
        public const int Advanced_Dungeon_Minion_Increase = 330;
        public const int Advanced_Dungeon_Minion_Hp = 1020;
        public const int Advanced_Dungeon_Greater_Minion_Increment = 600;
        public const int Advanced_Dungeon_Greater_Minion_Increase = 1650;
        public const int Advanced_Dungeon_Greater_Minion_Hp = 5100;

        public const int Advanced_Dungeon_Boss_Increment = 2;
        public const int Advanced_Dungeon_Boss_Increase = 80000;
        public const int Advanced_Dungeon_Boss_Hp = 160000;

        /// <summary>
        /// From Experienced on, minion Increments double (50, 100, 200, 400), while greater
        /// Increments rise by 250 (250, 500, 750, 1000). Expert minion Hp is 850+475=1325 and
        /// greater Hp is 4250+2125=6375, so from here greater values are no longer five times the
        /// minion values.
        /// </summary>
        public const int Expert_Minion_Increment = 200;
        public const int Expert_Minion_Increase = 475;
        public const int Expert_Minion_Hp = 1325;
        public const int Expert_Greater_Minion_Increment = 750;
        public const int Expert_Greater_Minion_Increase = 2125;
        public const int Expert_Greater_Minion_Hp = 6375;

        public const int Expert_Dungeon_Minion_Increment = 240;
        public const int Expert_Dungeon_Minion_Increase = 570;
        public const int Expert_Dungeon_Minion_Hp = 1590;
        public const int Expert_Dungeon_Greater_Minion_Increment = 900;
        public const int Expert_Dungeon_Greater_Minion_Increase = 2550;
        public const int Expert_Dungeon_Greater_Minion_Hp = 7650;

        public const int Expert_Dungeon_Boss_Increment = 2;
        public const int Expert_Dungeon_Boss_Increase = 160000;
        public const int Expert_Dungeon_Boss_Hp = 320000;

        /// <summary>
        /// Endgame closes the additive chains. The minion Increase is 475+400=875 and its Hp is
        /// 1325+875=2200; the greater Increase is 2125+1000=3125 and its Hp is 6375+3125=9500.
        /// </summary>
        public const int Endgame_Minion_Increment = 400;
        public const int Endgame_Minion_Increase = 875;
        public const int Endgame_Minion_Hp = 2200;
        public const int Endgame_Greater_Minion_Increment = 1000;
        public const int Endgame_Greater_Minion_Increase = 3125;
        public const int Endgame_Greater_Minion_Hp = 9500;

        public const int Endgame_Dungeon_Minion_Increment = 480;
        public const int Endgame_Dungeon_Minion_Increase = 1050;
        public const int Endgame_Dungeon_Minion_Hp = 2640;
        public const int Endgame_Dungeon_Greater_Minion_Increment = 1200;
        public const int Endgame_Dungeon_Greater_Minion_Increase = 3750;
        public const int Endgame_Dungeon_Greater_Minion_Hp = 11400;

        public const int Endgame_Dungeon_Boss_Increment = 2;
        public const int Endgame_Dungeon_Boss_Increase = 320000;
        public const int Endgame_Dungeon_Boss_Hp = 640000;

        /// <summary>
        /// Mini bosses double like dungeon bosses: 900, 1800, 3600 and so on up to Mountain 28800,
        /// with each Increase equal to the previous Hp.
        /// </summary>
        public const int Base_Mini_Boss_Hp = 900;
        public const int Base_Mini_Boss_Increase = 900;
        public const int Mini_Boss_Increment = 2;

        public const int Central_Serenity_Mini_Boss_Hp = 900;
        public const int Fungal_Forest_Mini_Boss_Increase = 900;
        public const int Fungal_Forest_Mini_Boss_Hp = 1800;
        public const int The_Jungle_Mini_Boss_Increase = 1800;
        public const int The_Jungle_Mini_Boss_Hp = 3600;
        public const int Savanna_Mini_Boss_Increase = 3600;
        public const int Savanna_Mini_Boss_Hp = 7200;
        public const int Thicket_Mini_Boss_Increase = 7200;
        public const int Thicket_Mini_Boss_Hp = 14400;
        public const int Mountain_Mini_Boss_Increase = 14400;
        public const int Mountain_Mini_Boss_Hp = 28800;

        /// <summary>
        /// The tier values keep doubling from Mountain's 28800, giving 57600, 115200, 230400 and
        /// 460800; each tier's Increment of 2 repeats the factor.
        /// </summary>
        public const int Experienced_Mini_Boss_Increment = 2;
        public const int Experienced_Mini_Boss_Increase = 28800;
        public const int Experienced_Mini_Boss_Hp = 57600;

        public const int Advanced_Mini_Boss_Increment = 2;
        public const int Advanced_Mini_Boss_Increase = 57600;
        public const int Advanced_Mini_Boss_Hp = 115200;

        public const int Expert_Mini_Boss_Increment = 2;
        public const int Expert_Mini_Boss_Increase = 115200;
        public const int Expert_Mini_Boss_Hp = 230400;

        public const int Endgame_Mini_Boss_Increment = 2;
        public const int Endgame_Mini_Boss_Increase = 230400;
        public const int Endgame_Mini_Boss_Hp = 460800;


        /// <summary>
        /// Clock_Boss_Hp and World_Boss_Hp are float, while every other Hp here is int.
        /// World_Boss_Hp 1080000 equals Clock_Boss_Hp 120000 times World_Boss_Increment 9.
        /// </summary>
        public const int Clock_Boss_Increment = 3;
        public const float Clock_Boss_Hp = 120000;
        public const int World_Boss_Increment = 9;
        public const float World_Boss_Hp = 1080000;

        public const int System_Enemy_Hp = 69420;
    }
}
