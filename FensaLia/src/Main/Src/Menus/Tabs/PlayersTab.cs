/*
 * Lists up to six nearby characters as PlayerDisplay rows, each with a name, a character sprite
 * and four equipment icons. PlayersTab.update rebuilds the order every frame from map.lastChars.
 * Locked characters come first, each group is sorted by distance to the local player, and rows
 * past the end are hidden. Tapping a filled row opens a PlayerToolTip for the character held in
 * the row's public c field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Src.CustomNodes;
using FensaLia.Main.Src.GameScenes;
using FensaLia.Main.Src.Menus.Tooltips;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FensaLia.Main.Engine.Textures;

namespace FensaLia.Main.Src.Menus.Tabs {
    public class PlayersTab : Tab {
        public override Texture2D button {
            get {
                return TextureLibrary.tab_Chars;
            }
        }

        private PlayerDisplay[] displays;

        public PlayersTab(Vector2 size) : base(size) {
            displays = new PlayerDisplay[6];
            // Six rows stacked from the top edge, each one sixth of the height, with the left edge
            // at -size.X.
            Vector2 dsize = new Vector2(size.X, size.Y / 6);
            for (int i = 0; i < displays.Length; i++) {
                PlayerDisplay display = new PlayerDisplay(dsize);
                display.position.X = -dsize.X;
                display.position.Y = -size.Y / 2 + dsize.Y * i;
                display.touchable = true;
                addChild(display);
                addElement(display);
                displays[i] = display;
                // display is declared inside the loop, so each handler captures its own row. c is
                // true when the touch ended inside the row, and an empty row opens nothing.
                display.onTouchEnd = (n, t, c) => {
                    if (c && scene != null && display.c != null) {
                        (scene as GameScene).showTooltip(new PlayerToolTip(display.c, scene), 12);
                    }
                };
            }
        }

        public override void update() {
            base.update();
            if (scene != null) {
                GameObjects.Player p = (scene as GameScene).map.player;
                // The list is a copy, so the removals below leave the map's array untouched.
                List<GameObjects.Character> chars = new List<GameObjects.Character>((scene as GameScene).map.lastChars);
                List<GameObjects.Character> after = new List<GameObjects.Character>();
                // Moves locked characters into after; i-- revisits the index that now holds the
                // next character.
                for (int i = 0; i < chars.Count; i++) {
                    if (chars[i].locked) {
                        after.Add(chars[i]);
                        chars.RemoveAt(i);
                        i--;
                    }
                }
                // The distance difference is truncated to int, so distances less than one apart
                // compare equal: 10.4 and 10.9 give (int)(-0.5) = 0.
                chars.Sort((a, b) => (int)(Vector2.Distance(a.position, p.position) - Vector2.Distance(b.position, p.position)));
                after.Sort((a, b) => (int)(Vector2.Distance(a.position, p.position) - Vector2.Distance(b.position, p.position)));
                // With 2 locked and 5 other characters, rows 0 and 1 get the locked ones and rows
                // 2 to 5 get chars[0] to chars[3]; chars[4] is not shown.
                for (int l = 0; l < displays.Length; l++) {
                    if (l < chars.Count + after.Count) {
                        if (l < after.Count) {
                            displays[l].update(after[l], p.guildName);
                        } else {
                            displays[l].update(chars[l - after.Count], p.guildName);
                        }
                    } else {
                        displays[l].update(null, "");
                    }
                }
            }
        }
    }

    /// <summary>
    /// One list row. contains treats position as the row's top-left corner and size as its extent.
    /// </summary>
    public class PlayerDisplay : Node {
        public GameObjects.Character c;
        private LabelNode name;
        private CharacterNode sprite;
        private ItemNode[] items;
        private Vector2 size;

        public override void dispose() {
            base.dispose();
            c = null;
        }

        public PlayerDisplay(Vector2 size) {
            this.size = size;
            name = new LabelNode();
            name.bold = true;
            // Bold text at 0.35 of the row height, aligned top-left and starting 0.7 row heights
            // in so it clears the sprite.
            name.textSize = size.Y * 0.35f;
            name.vAlign = VerticalAlignment.Top;
            name.hAlign = HorizontalAlignment.Left;
            name.position = new Vector2(size.Y * 0.7f, 0);
            addChild(name);
            sprite = new CharacterNode(0, 512, -1, -1, -1);
            sprite.position = new Vector2(0, size.Y * 0.5f);
            addChild(sprite);
            items = new ItemNode[4];
            for (int i = 0; i < items.Length; i++) {
                ItemNode item = new ItemNode(Data.Item.Blank, Data.SlotType.generic);
                // Icons start 0.9 row heights in, step 0.6 row heights, sit 0.7 row heights down
                // and are scaled to 0.7 of the row height.
                item.position = new Vector2(size.Y * 0.9f + i * size.Y * 0.6f, size.Y * 0.7f);
                item.scale = new Vector2(size.Y * 0.7f / item.src.Height);
                addChild(item);
                items[i] = item;
            }
        }

        /// <summary>
        /// Strict comparisons, so points exactly on the border count as outside.
        /// </summary>
        public override bool contains(Vector2 point) {
            return (point.X > position.X && point.X < position.X + size.X &&
                        point.Y > position.Y && point.Y < position.Y + size.Y);
        }

        /// <summary>
        /// A null character hides the row and clears c. The sprite is rebuilt only when the
        /// character differs from the previous call, with skin -1 when there is none. The name, its
        /// colour and the icons are refreshed on every call.
        /// </summary>
        public void update(GameObjects.Character c, string guildName) {
            if (c == null) {
                this.c = c;
                hidden = true;
                return;
            } else {
                hidden = false;
                if (this.c != c) {
                    sprite.change(size.Y * 0.8f, c.GetCharacterType(), (c.skin == null ? (short)-1 : c.skin.Type), c.mask1, c.mask2);
                    sprite.anchorPoint.X = 0.2f;
                    sprite.scale = new Vector2(size.Y * 0.8f / sprite.src.Height);
                }
                this.c = c;
                name.text = string.Format("{0} - Lvl {1}", c.name, c.level);
                // Yellow for locked, green for the same non-empty guild, otherwise white.
                name.color = c.locked ? Color.Yellow : ((c.guildName == guildName && guildName != "") ?
                                                        Data.GameColor.Green : Color.White);
                for (int i = 0; i < items.Length; i++) {
                    items[i].setItem(c.equips[i]);
                }
            }
        }
    }
}
