/*
 * A name tag that sets a rank icon beside an outlined bold label, with guild members shown in
 * green and others in white. The constructor and setup both finish with align, which centres the
 * pair on the node's origin by placing the icon's left edge at minus half the width and the
 * label's right edge at plus half. PlayerRankDisplay turns a challenge count into one of seven
 * 20x20 cells of the rank texture.
 */
using FensaLia.Data;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Engine.Textures;
using Microsoft.Xna.Framework;

namespace FensaLia.Main.Src.CustomNodes
{
    public class PlayerName : Node
    {
        LabelNode _label;
        PlayerRankDisplay _levelImg;
        public PlayerName(string name, int level, bool guild, float height)
        {
            _levelImg = new PlayerRankDisplay(height, level);
            _levelImg.anchorPoint.X = 0;
            addChild(_levelImg);

            _label = new LabelNode();
            _label.bold = true;
            _label.outlined = true;
            _label.color = (guild) ? GameColor.Green : Color.White;
            _label.hAlign = HorizontalAlignment.Right;
            _label.text = name;
            _label.textSize = height;
            addChild(_label);

            align();
        }

        void align()
        {
            float width = size.X;
            _levelImg.position.X = -width / 2;
            _label.position.X = width / 2;
        }

        /// <summary>
        /// Icon width, plus a gap of a third of the text size, plus the label width: a 20-wide
        /// icon, size 18 and a 60-wide label give 86.
        /// </summary>
        public Vector2 size
        {
            get
            {
                return new Vector2(_levelImg.size.X + _label.textSize / 3 + _label.size.X, _label.textSize);
            }
        }

        public void setup(string name, int level, bool guild)
        {
            _label.text = name;
            _label.color = (guild) ? GameColor.Green : Color.White;
            _levelImg.update(level);

            align();
        }

        Rectangle source(int level)
        {
            return new Rectangle(20 * level, 0, 20, 20);
        }
    }

    public class PlayerRankDisplay : GameObjectNode
    {
        /// <summary>
        /// Cells 0 to 6 of the rank strip.
        /// </summary>
        public const int Rank_Count = 7;

        public PlayerRankDisplay(float height, int level)
        {
            setup("Blank", 0);
            this.alt = TextureLibrary.PlayerRanks;
            src = source(processLevel(level));
            // Scales the 20-pixel cell to the requested height: a height of 18 gives 0.9.
            scale = new Vector2(height / src.Height);
        }

        /// <summary>
        /// The completed fraction times 6, truncated and capped at 6: with 20 challenges, 10 gives
        /// 3 and 25 gives 6.
        /// </summary>
        int processLevel(int challengeLevel)
        {
            var maxLevel = DataLibrary.challengeCount; // total amount of challenges
            return System.Math.Min((int)(challengeLevel / (double)maxLevel * 6), 6);
        }

        public void update(int level)
        {
            src = source(processLevel(level));
        }

        Rectangle source(int level)
        {
            // Cells lie side by side, so cell n starts at x = 20n.
            return new Rectangle(20 * level, 0, 20, 20);
        }
    }
}
