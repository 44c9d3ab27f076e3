/*
 * Draws one challenge row: left-anchored tier shields, the name, a description, and a gold reward
 * on the right. For the current tier it also shows either a list of unfinished objectives or a
 * progress line. The constructor lays out the fixed parts, and setData fills in the tier's text
 * and may add labels below the description. size.Y starts at the given height and only grows,
 * whenever text reaches below it, so callers must read size after setData to stack rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FensaLia.Data;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Engine.Textures;
using FensaLia.Main.Src.CustomNodes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FensaLia.Main.Src.Menus {
    public class ChallengeDisplay : Node {
        private ChallengeStruct str;

        private LabelNode name;
        private ParagraphNode description;

        private List<LabelNode> list;
        private List<GameObjectNode> shields;

        public Vector2 size;

        private CurrencyLabel gold;
        private ChallengeDisplay after;
        /// <summary>
        /// Gap kept under the lowest text whenever the row height is grown.
        /// </summary>
        private float bottomMargin;

        public ChallengeDisplay(ChallengeStruct str, Vector2 size) {
            this.str = str;
            this.size = size;

            name = new LabelNode();
            name.textSize = size.Y * 0.25f;
            name.bold = true;
            name.outlined = true;
            name.hAlign = HorizontalAlignment.Left;
            name.text = str.Name;
            name.position = new Vector2(size.X * 0.25f, size.Y * 0.3f);
            addChild(name);

            description = new ParagraphNode();
            description.textSize = size.Y * 0.22f;
            description.bold = true;
            description.hAlign = HorizontalAlignment.Left;
            description.vAlign = VerticalAlignment.Top;
            description.position = new Vector2(size.X * 0.25f, size.Y * 0.48f);
            description.paragraphWidth = size.X * 0.65f;
            addChild(description);

            gold = new CurrencyLabel(size.Y * 0.4f, true);
            gold.value = 0;
            // The reward's right edge sits at 1.1 × the row width; it is repositioned after each
            // value change because the label's width follows its value.
            gold.position = new Vector2(size.X * 1.1f - gold.size.X, size.Y * 0.5f);
            addChild(gold);

            Vector2 start = new Vector2(size.X * 0.07f, size.Y * 0.5f);
            float shieldSize = size.Y * 0.3f;
            shields = new List<GameObjectNode>();
            for (int i = 0; i < str.Tiers; i++) {
                GameObjectNode shield = makeShield(shieldSize, false);
                // Shields sit side by side, 1.1 shield widths apart, starting at 7% of the row
                // width.
                shield.position = new Vector2(start.X + (shieldSize * 1.1f * i), start.Y);
                addChild(shield);
                shields.Add(shield);
            }

            float _bot = size.Y * 0.2f;
            bottomMargin = _bot;
            // Grows the row if the empty description plus the margin already overflows it.
            float bottom = description.position.Y + description.size.Y + _bot;
            if (bottom > size.Y) {
                this.size.Y = bottom;
            }

            list = new List<LabelNode>();
        }

        public override void dispose() {
            after = null;
            base.dispose();
        }

        public void setData(ChallengeData data) {
            // A tier with no description entry counts as finished: the text becomes "Completed!"
            // and the reward is hidden.
            if (str.Descriptions.ContainsKey(data.Tier)) {
                description.text = str.Descriptions[data.Tier];
                float descBottom = description.position.Y + description.size.Y + bottomMargin;
                if (descBottom > size.Y) {
                    size.Y = descBottom;
                }
                gold.value = str.Golds[data.Tier];
                gold.position = new Vector2(size.X * 1.1f - gold.size.X, size.Y * 0.5f);

                if (str.Lists.ContainsKey(data.Tier)) {

                    string[] objectives = str.Lists[data.Tier];
                    // Objective i counts as done when byte i of data.Value is non-zero, and only
                    // zero bytes produce a label. The byte order is BitConverter's on the running
                    // machine, and the list must have no more entries than Value has bytes.
                    byte[] bytes = BitConverter.GetBytes(data.Value);
                    for (int i = 0; i < objectives.Length; i++) {
                        if (bytes[i] <= 0) {
                            LabelNode desc = new LabelNode();
                            desc.textSize = description.textSize;
                            desc.bold = true;
                            desc.text = objectives[i];
                            desc.color = Color.LightGray;
                            desc.hAlign = HorizontalAlignment.Left;
                            // The first label goes 0.4 text heights below the description, and
                            // each later one 1.3 text heights below the previous label.
                            desc.position = new Vector2(description.position.X, 
                                list.Count > 0 ? 
                                    list.Last().position.Y + (description.textSize * 1.3f) : 
                                    description.position.Y + description.size.Y + description.textSize * 0.4f);
                            addChild(desc);
                            list.Add(desc);

                            float _bottom = desc.position.Y + (desc.textSize * 1.3f);
                            if (_bottom > size.Y) {
                                size.Y = _bottom;
                            }
                        }
                    }
                }
                else if (str.Progression.ContainsKey(data.Tier)) {
                    LabelNode desc = new LabelNode();
                    desc.textSize = description.textSize;
                    desc.bold = true;
                    // A tier without an objective list shows one progress line with every "@x"
                    // replaced by the value, so "Win @x games" with Value 3 becomes "Win 3 games".
                    desc.text = str.Progression[data.Tier].Replace("@x", data.Value.ToString());
                    desc.color = Color.LightGray;
                    desc.hAlign = HorizontalAlignment.Left;
                    desc.position = new Vector2(description.position.X,
                         description.position.Y + description.size.Y + description.textSize * 0.4f);
                    addChild(desc);
                    list.Add(desc);

                    float _bottom = desc.position.Y + (desc.textSize * 1.3f);
                    if (_bottom > size.Y) {
                        size.Y = _bottom;
                    }
                }
            }
            else {
                description.text = "Completed!";
                gold.hidden = true;
            }

            // Every shield below data.Tier is marked completed, so data.Tier must not exceed
            // str.Tiers, the number of shields.
            for (int i = 0; i < data.Tier; i++) {
                setShieldCompleted(shields[i]);
            }
        }

        private void advancePosition(float to) {
            position.Y = to;
            if (after != null) {
                after.advancePosition(position.Y + size.Y);
            }
        }

        private GameObjectNode makeShield(float size, bool completed) {
            GameObjectNode shield = new GameObjectNode();
            shield.setup("Blank", 0);
            shield.alt = TextureLibrary.PlayerRanks;
            shield.src = completed ? new Rectangle(40, 0, 20, 20) : new Rectangle(0, 0, 20, 20);
            shield.scale = new Vector2(size / shield.src.Height);
            // Left-anchored so the positions set in the constructor are the shields' left edges.
            shield.anchorPoint.X = 0;
            return shield;
        }

        private void setShieldCompleted(GameObjectNode shield) {
            shield.src = new Rectangle(40, 0, 20, 20);
        }
    }
}
