/*
 * Shows the player's name and level, experience, health and mana bars, six stats and guild on a
 * tab. The constructor builds each row and registers it with addElement so the base Tab slides it
 * in and out. onEnter fills every widget from the GameScene's player. update refreshes only the
 * three bars, so the name, stats and guild change only when the tab is opened again.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FensaLia.Main.Src.CustomNodes;
using Microsoft.Xna.Framework.Input.Touch;
using FensaLia.Main.Src.GameScenes;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Engine.Textures;
using FensaLia.Main.Src.GameObjects;
using FensaLia.Data;

namespace FensaLia.Main.Src.Menus.Tabs
{
    public class StatsTab: Tab
    {
        public PlayerName name;
        public ProgressBar health;
        public ProgressBar mana;
        public ProgressBar exp;
        public LabelNode spd_v;
        public LabelNode dex_v;
        public LabelNode atk_v;
        public LabelNode arm_v;
        public LabelNode wis_v;
        public LabelNode vit_v;
        public LabelNode spd;
        public LabelNode dex;
        public LabelNode atk;
        public LabelNode arm;
        public LabelNode wis;
        public LabelNode vit;
        public GuildDisplay guild;

        public override Texture2D button { get { return TextureLibrary.tab_Stats; } }

        public StatsTab(Vector2 size) : base(size)
        {

            // Row holders are children of the tab and are also registered as elements, so the
            // widgets inside them move with their holder.
            Node top = new Node();
            top.position = new Vector2(-size.X, -size.Y * 0.45f);
            addChild(top);
            addElement(top);

            name = new PlayerName("", 0, false, size.Y * 0.07f);
            // Subtracting half the width keeps the name's right edge at 96% of the tab width.
            // onEnter repeats this after new text changes the width.
            name.position = new Vector2(size.X * 0.96f - name.size.X/2, 0);
            top.addChild(name);


            Node expN = new Node();
            expN.position = new Vector2(-size.X, -size.Y * 0.34f);
            addChild(expN);
            addElement(expN);

            // Each bar is 80% of the tab wide and sits size.X / 2 from its holder, which is
            // -size.X / 2 relative to the tab.
            exp = new ProgressBar(size.X * 0.8f, new Color(245, 129, 42));
            exp.position.X = size.X / 2;
            expN.addChild(exp);


            Node healthN = new Node();
            healthN.position = new Vector2(-size.X, -size.Y * 0.24f);
            addChild(healthN);
            addElement(healthN);

            health = new ProgressBar(size.X * 0.8f, new Color(240, 75, 53));
            health.position.X = size.X / 2;
            healthN.addChild(health);

            Node manaN = new Node();
            manaN.position = new Vector2(-size.X, -size.Y * 0.14f);
            addChild(manaN);
            addElement(manaN);

            mana = new ProgressBar(size.X * 0.8f, new Color(0, 172, 229));
            mana.position.X = size.X / 2;
            manaN.addChild(mana);

            // Stats form a grid of two columns and three rows. The left column sits at -0.9 of the
            // width, the right column 0.45 of the width further on, and rows are 10% of the height
            // apart.
            Vector2 pos = new Vector2(-size.X*0.9f, 0);
            float width = size.X * 0.45f;
            float height = size.Y * 0.1f;

            spd = makeStatLabel();
            // Text must be set before makeValueLabel, which places the value right after this
            // label's measured width.
            spd.text = "Spd: ";
            spd.position = pos;
            addElement(spd);
            spd_v = makeValueLabel(spd);

            dex = makeStatLabel();
            dex.text = "Dex: ";
            dex.position = pos + new Vector2(width, 0);
            addElement(dex);
            dex_v = makeValueLabel(dex);

            atk = makeStatLabel();
            atk.text = "Atk:  ";
            atk.position = pos + new Vector2(0, height);
            addElement(atk);
            atk_v = makeValueLabel(atk);

            arm = makeStatLabel();
            arm.text = "Arm:  ";
            arm.position = pos + new Vector2(width, height);
            addElement(arm);
            arm_v = makeValueLabel(arm);

            wis = makeStatLabel();
            wis.text = "Wis:  ";
            wis.position = pos + new Vector2(0, height*2);
            addElement(wis);
            wis_v = makeValueLabel(wis);

            vit = makeStatLabel();
            vit.text = "Vit:  ";
            vit.position = pos + new Vector2(width, height * 2);
            addElement(vit);
            vit_v = makeValueLabel(vit);

            Node bottom = new Node();
            bottom.position = new Vector2(-size.X, size.Y * 0.36f);
            addChild(bottom);
            addElement(bottom);

            guild = new GuildDisplay("", 0, 0, size.Y * 0.08f, HorizontalAlignment.Center);
            guild.position.X = size.X * 0.55f;
            bottom.addChild(guild);


        }

        /// <summary>
        /// Creates a left-aligned stat caption as a child of the tab; the caller registers it as an
        /// element.
        /// </summary>
        private LabelNode makeStatLabel()
        {
            LabelNode lbl = new LabelNode();
            lbl.textSize = size.Y * 0.05f;
            lbl.color = new Color(220, 220, 220);
            lbl.hAlign = HorizontalAlignment.Left;

            addChild(lbl);

            return lbl;
        }

        /// <summary>
        /// Creates the bold value label just right of pre, using pre's current position and width,
        /// so pre must already have its text and position. Unlike makeStatLabel, it registers
        /// itself as an element.
        /// </summary>
        private LabelNode makeValueLabel(LabelNode pre)
        {
            LabelNode lbl = new LabelNode();
            lbl.textSize = size.Y * 0.05f;
            lbl.bold = true;
            lbl.text = "0";
            lbl.color = new Color(210, 210, 210);
            lbl.hAlign = HorizontalAlignment.Left;
            lbl.position = pre.position + new Vector2(pre.size.X, 0);

            addChild(lbl);
            addElement(lbl);

            return lbl;
        }

        public override void onEnter(Callback call)
        {
            base.onEnter(call);
            // Health comes from the scene's playerHealth rather than from the player object. The
            // other values come from player and its CharacterStruct description, whose *_max
            // fields give each stat's cap.
            Player player = (scene as GameScene).map.player; // setup first display

            int lastHealth = (scene as GameScene).playerHealth;

            if (player != null)
            {
                CharacterStruct desc = player.desc as CharacterStruct;

                name.setup(player.name+" - Level " + player.level, player.challengeLevel, false);
                name.position = new Vector2(size.X * 0.96f - name.size.X / 2, 0);

                exp.set((float)player.exp / (float)player.maxExp);
                exp.setText(player.exp.ToString());

                // The bar fills against base maxHealth, while the text shows the boosted maximum.
                // With 500 health, a max of 600 and a +50 increase, the bar is 5/6 full and reads
                // 500 / 650 (+50). With -20 it reads 500 / 580 (-20), since a negative number
                // brings its own sign.
                health.set((float)lastHealth / (float)player.maxHealth);
                int hInc = player.getStatIncrease(PlayerStat.Health);
                health.setText(string.Format("{0} / {1}{2}", lastHealth, player.maxHealth + hInc, (hInc > 0) ? string.Format(" (+{0})", hInc) : ((hInc < 0) ? string.Format(" ({0})", hInc) : "")));
                health.textColor = colorForLbl(player.maxHealth, desc.MaxHealth_max, hInc);

                mana.set((float)player.mana / (float)player.maxMana);
                int mInc = player.getStatIncrease(PlayerStat.Mana);
                mana.setText(string.Format("{0} / {1}{2}", player.mana, player.maxMana + mInc, (mInc > 0) ? string.Format(" (+{0})", mInc) : ((mInc < 0) ? string.Format(" ({0})", mInc) : "")));
                mana.textColor = colorForLbl(player.maxMana, desc.MaxMana_max, mInc);

                updateStat(spd_v, player.spd, desc.Speed_max, PlayerStat.Speed, player);
                updateStat(dex_v, player.dex, desc.Dexterity_max, PlayerStat.Dexterity, player);
                updateStat(atk_v, player.atk, desc.Attack_max, PlayerStat.Attack, player);
                updateStat(arm_v, player.armor, desc.Armor_max, PlayerStat.Armor, player);
                updateStat(wis_v, player.wis, desc.Wisdom_max, PlayerStat.Wisdom, player);
                updateStat(vit_v, player.vit, desc.Vitality_max, PlayerStat.Vitality, player);

                guild.setup(player.guildName, player.guildLevel, player.guildRank); 
            }
        }

        /// <summary>
        /// Picks a label colour: gold when the base stat equals its cap, green for a positive
        /// increase, red for a negative one, otherwise white. The gold check comes first, so a
        /// maxed stat with +5 is still gold.
        /// </summary>
        private Color colorForLbl(int stat, int max, int add)
        {
            if (stat == max)
                return new Color(254, 223, 54);
            else if (add > 0)
                return new Color(0, 255, 0);
            else if (add < 0)
                return new Color(255, 0, 0);
            return Color.White;
        }

        /// <summary>
        /// Shows the boosted value with the change in brackets. Base 40 with +5 reads 45 (+5), with
        /// -3 reads 37 (-3), and with 0 reads just 40. The colour is still judged on the base value
        /// against the cap.
        /// </summary>
        private void updateStat(LabelNode lbl, int stat, int max, PlayerStat type, Player player)
        {
            int inc = player.getStatIncrease(type);
            string s = "";

            if (inc > 0)
                s = " (+" + string.Format("{0})", inc);
            else if (inc < 0)
                s = " (" + string.Format("{0})", inc);

            lbl.color = colorForLbl(stat, max, inc);
            lbl.text = string.Format("{0}{1}", stat + inc, s);
        }

        public override void update()
        {
            base.update();
            // Repeats only the bar part of onEnter; the name, stat labels and guild stay as
            // onEnter set them.
            Player player = (scene as GameScene).map.player;
            int lastHealth = (scene as GameScene).playerHealth;
            if (player != null)
            {
                CharacterStruct desc = player.desc as CharacterStruct;

                exp.set((float)player.exp / (float)player.maxExp);
                exp.setText(player.exp.ToString());

                health.set((float)lastHealth / (float)player.maxHealth);
                int hInc = player.getStatIncrease(PlayerStat.Health);
                health.setText(string.Format("{0} / {1}{2}", lastHealth, player.maxHealth + hInc, (hInc > 0) ? string.Format(" (+{0})", hInc) : ((hInc < 0) ? string.Format(" ({0})", hInc) : "")));
                health.textColor = colorForLbl(player.maxHealth, desc.MaxHealth_max, hInc);

                mana.set((float)player.mana / (float)player.maxMana);
                int mInc = player.getStatIncrease(PlayerStat.Mana);
                mana.setText(string.Format("{0} / {1}{2}", player.mana, player.maxMana + mInc, (mInc > 0) ? string.Format(" (+{0})", mInc) : ((mInc < 0) ? string.Format(" ({0})", mInc) : "")));
                mana.textColor = colorForLbl(player.maxMana, desc.MaxMana_max, mInc);
            }


        }


    }
}
