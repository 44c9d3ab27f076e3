/*
 * Shows a guild as a row made of a level icon, the guild name and a rank icon, positioned as a
 * group according to a horizontal alignment. The constructor creates the three children, and setup
 * later swaps their content in place. Both end by calling reposition, which recomputes the group's
 * width from the size property and places the children left to right. An empty name is shown as
 * "Guildless" and hides the rank with a 1x1 crop.
 */
using System;
using System.Linq;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Engine.Textures;
using Microsoft.Xna.Framework;

namespace FensaLia.Main.Src.CustomNodes
{
    public class GuildDisplay : Node
    {
        private LabelNode _label;
        private GameObjectNode _levelImg;
        private GameObjectNode _rankImg;

        private HorizontalAlignment hAlign;

        public GuildDisplay(string name, int level, int rank,
            float height, HorizontalAlignment hAlign)
        {
            this.hAlign = hAlign;

            // Forcing rank to -1 makes rankSource return the 1x1 crop, so no rank icon shows for
            // players without a guild.
            if (name == "")
            {
                name = "Guildless";
                rank = -1;
            }

            _levelImg = new GameObjectNode();
            var info = source(level);
            _levelImg.setup(info.File, info.Index);
            _levelImg.scale = new Vector2(height / _levelImg.src.Height);
            _levelImg.anchorPoint.X = 0;
            addChild(_levelImg);

            _rankImg = new GameObjectNode();
            _rankImg.setup("Blank", 0);
            _rankImg.alt = TextureLibrary.GuildRanks;
            _rankImg.src = rankSource(rank);
            // In the constructor the rank icon is scaled to 90% of the row height.
            _rankImg.scale = new Vector2(height * 0.9f / _rankImg.src.Height);
            _rankImg.anchorPoint.X = 0;
            addChild(_rankImg);

            _label = new LabelNode();
            _label.bold = true;
            _label.hAlign = HorizontalAlignment.Left;
            _label.text = name;
            _label.textSize = height;
            addChild(_label);

            reposition();
        }

        private void reposition()
        {
            float width = size.X;
            // The alignment's numeric value is halved to get the fraction of the total width
            // shifted left. A value of 0 starts the group at x = 0, 1 centres it, and 2 ends it at
            // x = 0.
            float th = (float)hAlign / 2;
            _levelImg.position.X = -width * th;
            // The name starts 1.2 text heights after the level icon, and the rank icon follows 0.2
            // text heights after the name.
            _label.position.X = _levelImg.position.X + (_label.textSize * 1.2f);
            _rankImg.position.X = _label.position.X + _label.size.X + (_label.textSize * 0.2f);
        }

        public Vector2 size
        {
            get
            {
                // The width counts a slot of 1.4 text heights for the level icon and its gaps,
                // plus the name and the rank icon. It does not read positions, so reposition can
                // call it before placing anything.
                return new Vector2((_label.textSize * 1.4f) + _label.size.X + _rankImg.size.X,
                    _label.textSize);
            }
        }

        /// <summary>
        /// Reuses the existing children, so the row can be refreshed without rebuilding it. The
        /// level icon is again scaled to the text height.
        /// </summary>
        public void setup(string name, int level, int rank)
        {
            if (name == "")
            {
                name = "Guildless";
                rank = -1;
            }

            _label.text = name;
            var info = source(level);
            _levelImg.setup(info.File, info.Index);
            _levelImg.scale = new Vector2(_label.textSize / _levelImg.src.Height);
            _levelImg.anchorPoint.X = 0;

            _rankImg.setup("Blank", 0);
            _rankImg.alt = TextureLibrary.GuildRanks;
            _rankImg.src = rankSource(rank);
            _rankImg.scale = new Vector2(_label.textSize / _rankImg.src.Height);
            _rankImg.anchorPoint.X = 0;

            reposition();
        }

        private Data.ObjStruct source(int level)
        {
            // Levels 1 to 5 each map to their own item entry, and any other level falls back to a
            // single object entry.
            switch (level)
            {
                case 1:
                    return Data.DataLibrary.getItem(609);
                case 2:
                    return Data.DataLibrary.getItem(610);
                case 3:
                    return Data.DataLibrary.getItem(611);
                case 4:
                    return Data.DataLibrary.getItem(612);
                case 5:
                    return Data.DataLibrary.getItem(613);
                default:
                    return Data.DataLibrary.getObject(3085);
            }
        }

        private Rectangle rankSource(int level)
        {
            if (level == -1) return new Rectangle(0, 0, 1, 1);
            // Ranks are laid out as 40-pixel cells in reverse order. For example, rank 4 gives x =
            // 0 and rank 1 gives x = 120.
            return new Rectangle((4 - level) * 40, 0, 40, 40);
        }
    }
}
