/*
 * Builds the character-select screen: a header row with Back, Characters and News tabs plus a gold
 * counter, and a scrolling area below that shows one page at a time. `page` holds the nodes of the
 * current page; `clear` removes them, and `addCharacters` or `addNews` rebuilds them. Server
 * requests follow one pattern: register a `PacketHandler` callback, send a packet, show `loading`,
 * then dismiss it in the callback. Picking a character sends a load request, and the map-info
 * reply moves to `GameScene`. The tile classes below are semi-transparent black squares whose
 * alpha rises while pressed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using System.Linq;
using FensaLia.Data;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Engine.Scenes;
using FensaLia.Main.Engine.Textures;
using FensaLia.Main.Src.CustomNodes;
using FensaLia.Networking;
using FensaLia.Networking.Packets;
using FensaLia.Networking.Packets.Utils;
using FensaLia.Networking.Packets.Clients;
using FensaLia.Networking.Packets.Servers;
using FensaLia.Main.Src.Menus;

namespace FensaLia.Main.Src.GameScenes
{
    public class CharacterSelectionScene : Scene
    {
        public CurrencyLabel gold;
        public LoadingOverlay loading;

        public ScrollNode scroll;
        public LabelNode currentPage;
        public Node[] page;

        public LabelNode characters;
        public LabelNode news;
        public NewsPacket newsPkt;

        public NewsDisplay currentNews;

        public CharacterSelectionScene(Vector2 size)
            : base(size)
        {
        }

        public override void didMove(Scene from)
        {
            loading = new LoadingOverlay(this);
            addChild(loading);

            // The width is split into four equal columns, and each tab is centred in its own
            // column at `headingWidth * k - headingWidth * .5`. With size.X = 800, Back sits at x
            // = 100, Characters at 300 and News at 500, and gold starts at 600.
            float headingWidth = size.X / 4;

            LabelNode menu = new LabelNode();
            menu.textSize = size.Y * .08f;
            menu.position = new Vector2(headingWidth - headingWidth * .5f, size.Y * .1f);
            menu.text = "Back";
            menu.bold = true;
            menu.touchable = true; menu.onTouchEnd = (n, t, s) =>
            {
                // Acts only when the boolean argument of the touch-end callback is true.
                if (s)
                {
                    MainGame.FadeTo(new MainMenuScene(size));
                }
            };
            addChild(menu);

            characters = new LabelNode();
            characters.textSize = size.Y * .08f;
            characters.position = new Vector2(headingWidth * 2 - headingWidth * .5f, size.Y * .1f);
            characters.text = "Characters";
            characters.bold = true;
            characters.touchable = true; characters.onTouchEnd = (n, t, s) =>
            {
                if (s)
                {
                    // The old page is torn down before the characters are rebuilt, so switching
                    // tabs never stacks two pages in the scroll.
                    clear();
                    currentPage = characters;
                    addCharacters();
                }
            };
            addChild(characters);

            news = new LabelNode();
            news.textSize = size.Y * .08f;
            news.position = new Vector2(headingWidth * 3 - headingWidth * .5f, size.Y * .1f);
            news.text = "News";
            news.bold = true;
            news.touchable = true; news.onTouchEnd = (n, t, s) =>
            {
                if (s)
                {
                    clear();
                    currentPage = news;
                    // The news reply is cached in `newsPkt`, so only the first visit asks the
                    // server. Later visits rebuild the page from the cached packet.
                    if (newsPkt == null)
                    {
                        // Until `handleNews` fires, `page` is the empty array left by `clear()`,
                        // so the news tab stays blank behind the overlay.
                        loading.show();
                        PacketHandler.AddHandler(PacketType.NEWS, handleNews);
                        Client.shared.Send(new GetNewsPacket());
                    }
                    else
                    {
                        addNews();
                    }
                }
            };
            addChild(news);

            gold = new CurrencyLabel(size.Y * .08f, true);
            gold.position = new Vector2(headingWidth * 4 - headingWidth, size.Y * .1f);
            gold.value = Globals.characters.currentGold;
            addChild(gold);

            BackgroundSprite background = new BackgroundSprite(this);
            addChild(background);

            // A touchable strip covering the header. At layer -1 it sits above the scroll (layer
            // -2), so scrolled content passing under the header is hidden beneath it.
            SpriteNode menuBlocker = new SpriteNode(TextureLibrary.MenuBlocker);
            menuBlocker.scale = background.scale;
            menuBlocker.layer = -1;
            menuBlocker.touchable = true;
            menuBlocker.anchorPoint = Vector2.Zero;
            addChild(menuBlocker);

            // The crop is in texture pixels, so the 20% screen height is divided by the scale.
            // With size.Y = 600 and scale.Y = 2, the crop is 60 texture pixels, which shows as 120
            // screen pixels.
            menuBlocker.crop.Height = (int)(size.Y * .2f / menuBlocker.scale.Y);

            // Overlays the strip with the same dim colour and alpha as the background, so the
            // header matches the rest of the screen.
            menuBlocker.addChild(new SquareNode(new Vector2(menuBlocker.texture.Width, menuBlocker.crop.Height))
            {
                alpha = background.backDim.alpha,
                color = background.backDim.color,
                anchorPoint = Vector2.Zero
            });

            scroll = new ScrollNode(new Vector2(size.X, size.Y * .8f));
            float topHeight = size.Y * .2f;
            scroll.position.Y = topHeight;
            scroll.layer = -2;
            addChild(scroll);

            // Characters is the page shown first. It must be built here because `clear()` iterates
            // `page`, which is null until a page has been built.
            currentPage = characters;
            addCharacters();

            // Stays registered for the scene's lifetime and is removed in `dispose`, unlike the
            // per-request handlers below.
            PacketHandler.AddHandler(PacketType.UPDATEGOLD, handleUpdateGold);
        }

        public override void dispose()
        {
            base.dispose();

            PacketHandler.RemoveHandler(PacketType.UPDATEGOLD, handleUpdateGold);
        }

        /// <summary>
        /// Returns false, unlike the per-request handlers in this class, which return true.
        /// </summary>
        bool handleUpdateGold(Packet packet)
        {
            UpdateGoldPacket updating = packet as UpdateGoldPacket;

            gold.value = updating.gold;

            return false;
        }

        /// <summary>
        /// Detaches and disposes every node of the current page, and replaces `page` with an empty
        /// array so a second `clear()` does nothing. `currentNews` is reset because the tile it
        /// points to has just been disposed.
        /// </summary>
        public void clear()
        {
            currentNews = null;
            foreach (Node n in page)
            {
                n.removeFromParent();
                n.dispose();
            }
            page = new Node[0];
        }

        /// <summary>
        /// Lays out one tile per character plus one trailing tile, in a two-wide grid. The trailing
        /// tile is Create Character when free slots remain, otherwise Buy Slot.
        /// </summary>
        public void addCharacters()
        {
            // The +1 reserves the last index for the trailing tile. That tile is placed in both
            // branches below, so every entry of `page` gets filled.
            int length = Globals.characters.chars.Length + 1;
            page = new Node[length];

            float yOffset = 0;
            float height = size.Y * .2f;
            for (int i = 0; i < Globals.characters.chars.Length; i++)
            {
                // Despite the names, `row` is the horizontal column (0 = left half, 1 = right
                // half) and `col` is the vertical row. For i = 3, the tile lands at x = size.X/2,
                // y = height.
                int row = i % 2;
                int col = i / 2;
                CharInfo info = Globals.characters.chars[i];

                CharacterDisplay dis = new CharacterDisplay(info, new Vector2(size.X / 2, height));
                dis.position = new Vector2(size.X / 2 * row, yOffset + height * col);
                scroll.addChild(dis);
                // `dis` is declared inside the loop, so each closure captures its own tile and
                // loads that tile's character.
                dis.onTouchEnd = (n, t, c) =>
                {
                    if (c)
                    {
                        load(dis.c);
                    }
                };

                page[i] = dis;
            }
            if (Globals.characters.charsAvailable > 0)
            {
                int i = page.Length - 1;
                int row = i % 2;
                int col = i / 2;

                CreateCharacterDisplay dis = new CreateCharacterDisplay(new Vector2(size.X / 2, height));
                dis.position = new Vector2(size.X / 2 * row, yOffset + height * col);
                scroll.addChild(dis);


                page[i] = dis;

                dis.onTouchEnd = (n, t, c) =>
                {
                    if (c)
                    {
                        // Opens the creation menu as a child of the scene, centred on screen.
                        SelectCharacterDisplay menu = new SelectCharacterDisplay(size);
                        menu.position = size * .5f;

                        addChild(menu);
                    }
                };
            }
            else
            {
                int i = page.Length - 1;
                int row = i % 2;
                int col = i / 2;

                BuySlotDisplay dis = new BuySlotDisplay(new Vector2(size.X / 2, height), Globals.characters.nextSlotCost);
                dis.position = new Vector2(size.X / 2 * row, yOffset + height * col);
                scroll.addChild(dis);


                page[i] = dis;

                dis.onTouchEnd = (n, t, c) =>
                {
                    if (c)
                    {

                        // Gold is checked against the client's cached values before anything is
                        // sent. Lacking gold shows an error instead of a purchase request.
                        if (Globals.characters.currentGold >= Globals.characters.nextSlotCost)
                        {
                            MessageInfo info = new MessageInfo();
                            info.title = "Are you sure?";
                            info.message = string.Format("A character slot allows to have multiple character, but costs {0} gold.", Globals.characters.nextSlotCost);
                            info.buttons = new string[] { "Yes", "No" };
                            info.call = (index) =>
                            {
                                // Index 0 is the first button, "Yes".
                                if (index == 0)
                                {
                                    BuyPacket packet = new BuyPacket();
                                    // The id -1 is what this request sends for a slot purchase.
                                    packet.id = -1;
                                    Client.shared.Send(packet);

                                    // The reply carries the full character list. It replaces
                                    // `Globals.characters`, refreshes the gold label and rebuilds
                                    // the page, so the new slot appears as a Create Character
                                    // tile. The handler is added after the send, and a new one is
                                    // added on every confirmed purchase.
                                    PacketHandler.AddHandler(PacketType.CHARINFO, p =>
                                    {
                                        Globals.characters = p as CharacterInfoPacket;
                                        gold.value = Globals.characters.currentGold;
                                        clear();
                                        currentPage = characters;
                                        addCharacters();
                                        loading.dismiss();

                                        return true;
                                    });
                                    loading.show();
                                }
                            };
                            MainGame.Message(info);
                        }
                        else
                        {
                            MessageInfo info = new MessageInfo();
                            info.title = "Error";
                            info.message = "Not enough gold";
                            info.buttons = new string[] { "Ok", "Get More" };
                            info.call = (index) =>
                            {
                                // Index 1 is "Get More". Layer 40 keeps the gold shop above the
                                // scene's other nodes.
                                if (index == 1)
                                {
                                    BuyGoldMenu buyGold = new BuyGoldMenu(size);
                                    buyGold.layer = 40;
                                    addChild(buyGold);
                                }
                            };
                            MainGame.Message(info);

                        }

                    }
                };
            }

            // Rounds the tile count up to whole rows. With 3 tiles, 3/2 + .5 = 2 rows; with 4
            // tiles, 2.5 truncates to 2 rows.
            scroll.contentSize = height * (int)(page.Length / 2f + .5f);
        }

        /// <summary>
        /// Replaces the cached character list, then loads its last entry. `Last()` throws when
        /// `chars` is empty.
        /// </summary>
        public bool handleCharacterInfo(Packet packet)
        {
            CharacterInfoPacket info = packet as CharacterInfoPacket;
            Globals.characters = info;
            load(info.chars.Last());
            return true;
        }

        /// <summary>
        /// Caches the news so later tab visits skip the request, then fills the page.
        /// </summary>
        public bool handleNews(Packet packet)
        {
            newsPkt = packet as NewsPacket;
            loading.dismiss();
            addNews();

            return true;
        }

        /// <summary>
        /// Only one news item is open at a time. The previous one is collapsed first, and the list
        /// is re-stacked because the sizes changed.
        /// </summary>
        public void openNews(NewsDisplay dis)
        {
            if (currentNews != null)
            {
                currentNews.close();
            }
            currentNews = dis;
            currentNews.open();
            repositionNews();
        }

        public void closeNews()
        {
            if (currentNews != null)
            {
                currentNews.close();
            }
            currentNews = null;
            repositionNews();
        }

        /// <summary>
        /// Stacks the items top to bottom by each one's current height, so an expanded item pushes
        /// the rest down. Every entry of `page` must be a `NewsDisplay`; this is only valid while
        /// the news page is shown.
        /// </summary>
        public void repositionNews()
        {
            float yOffset = 0;

            for (int i = 0; i < page.Length; i++)
            {
                NewsDisplay n = page[i] as NewsDisplay;
                n.position.Y = yOffset;
                yOffset += n.size.Y;
            }

            scroll.contentSize = yOffset;
        }

        public void addNews()
        {
            // Every item starts collapsed at 20% of the screen height. With size.Y = 600, each is
            // 120 tall and item i sits at 120 * i.
            page = new Node[newsPkt.news.Length];

            Vector2 newsSize = new Vector2(size.X, size.Y * .2f);

            for (int i = 0; i < page.Length; i++)
            {
                NewsDisplay dis = new NewsDisplay(newsSize, newsPkt.news[i]);
                dis.position.Y = newsSize.Y * i;
                dis.onTouchEnd = (n, t, c) =>
                {
                    if (c)
                    {
                        // Tapping the open item collapses it, and tapping any other item opens
                        // that one instead.
                        if (dis == currentNews)
                        {
                            closeNews();
                        }
                        else
                        {
                            openNews(dis);
                        }
                    }
                };

                scroll.addChild(dis);

                page[i] = dis;
            }

            scroll.contentSize = newsSize.Y * page.Length;
        }

        /// <summary>
        /// `Globals.loadedChar` is set before the reply arrives, so it names the character even
        /// while the load is pending.
        /// </summary>
        public void load(CharInfo c)
        {
            PacketHandler.AddHandler(PacketType.MAPINFO, handleMapInfo);
            Globals.loadedChar = c.charId;
            Client.shared.Send(new LoadPacket() { charId = c.charId });
            loading.show();
        }

        /// <summary>
        /// Leaves this scene for the game scene built from the map data, and returns true like the
        /// other per-request handlers.
        /// </summary>
        public bool handleMapInfo(Packet packet)
        {
            MapInfoPacket info = packet as MapInfoPacket;
            loading.dismiss();

            MainGame.FadeTo(new GameScene(info, size));

            return true;
        }
    }

    /// <summary>
    /// One grid tile: the character figure on the left, its four item slots along the bottom right,
    /// and a type-and-level label above them.
    /// </summary>
    public class CharacterDisplay : SquareNode
    {
        public CharInfo c;

        public CharacterDisplay(CharInfo c, Vector2 size)
            : base(size)
        {
            this.c = c;

            color = Color.Black;
            // 127 is the idle alpha, raised to 178 while pressed and restored on release.
            color.A = 127;

            touchable = true;
            anchorPoint = new Vector2(0, 0);

            // Looks up the character's type record, which supplies the slot types and the label
            // text.
            CharacterStruct charInfo = DataLibrary.objects[c.type] as CharacterStruct;
            SpriteStruct sprite = c.skin != -1 ? DataLibrary.items[c.skin] : null;

            // The figure is 80% of the tile height and centred in a square of the tile height at
            // the left edge.
            CharacterNode charNode = new CharacterNode(size.Y * .8f, c.type, c.skin, c.mask1, c.mask2);
            charNode.position = new Vector2(size.Y * .5f, size.Y * .5f);
            addChild(charNode);

            // `offsetX` is the right edge of the figure; the label and the item slots both start
            // there.
            float offsetX = charNode.position.X + charNode.size.X * .5f;
            float height = size.Y * .45f;
            float slotOffsetX = size.Y * .5f;

            // Exactly four slots are drawn. `c.items` and `SlotTypes` must each have at least four
            // entries.
            for (int i = 0; i < 4; i++)
            {
                ItemNode item = new ItemNode(c.items[i], charInfo.SlotTypes[i]);
                // Each item is scaled so its source height becomes 45% of the tile height, then
                // spaced `size.Y * .5f` apart.
                item.scale = new Vector2(height / item.src.Height);
                item.position = new Vector2(offsetX + item.size.X / 2 + slotOffsetX * i, size.Y * .9f - (height / 2));
                addChild(item);
            }

            LabelNode text = new LabelNode();
            text.textSize = size.Y * .3f;
            text.bold = true;
            text.vAlign = VerticalAlignment.Top;
            text.hAlign = HorizontalAlignment.Left;
            text.position = new Vector2(offsetX, size.Y * .1f);
            text.text = string.Format("{0} - Level {1}", charInfo.Id, c.level);
            addChild(text);
        }

        public override void touchBegan(TouchLocation touch)
        {
            base.touchBegan(touch);

            color.A = 178;
        }

        public override void touchEnded(TouchLocation touch, bool contains)
        {
            base.touchEnded(touch, contains);
            color.A = 127;

        }
    }

    public class CreateCharacterDisplay : SquareNode
    {
        public CreateCharacterDisplay(Vector2 size)
            : base(size)
        {

            color = Color.Black;
            color.A = 127;

            touchable = true;
            anchorPoint = new Vector2(0, 0);

            LabelNode text = new LabelNode();
            text.textSize = size.Y * .4f;
            text.bold = true;
            text.text = "Create Character";
            text.position = size * .5f;
            addChild(text);
        }

        public override void touchBegan(TouchLocation touch)
        {
            base.touchBegan(touch);

            color.A = 178;
        }

        public override void touchEnded(TouchLocation touch, bool contains)
        {
            base.touchEnded(touch, contains);
            color.A = 127;
        }
    }

    /// <summary>
    /// Buy-slot tile: the price is shown below the title and, when discounted, a red percentage-off
    /// label sits beside it.
    /// </summary>
    public class BuySlotDisplay : SquareNode
    {
        public BuySlotDisplay(Vector2 size, int cost)
            : base(size)
        {

            color = Color.Black;
            color.A = 127;

            touchable = true;
            anchorPoint = new Vector2(0, 0);

            LabelNode text = new LabelNode();
            text.textSize = size.Y * .4f;
            text.bold = true;
            text.text = "Buy Character Slot";
            text.position = new Vector2(size.X * .5f, size.Y * .25f);
            addChild(text);

            CurrencyLabel goldLabel = new CurrencyLabel(size.Y * .4f, true);
            goldLabel.value = cost;
            addChild(goldLabel);

            // `offset` is the total width of the price row. The price is shifted left by half of
            // it so the row stays centred.
            float offset = goldLabel.size.X;

            // Prices are measured against a base of 1000. A cost of 750 gives (1000 - 750) / 10 =
            // 25, shown as "25% Off"; any cost of 1000 or more shows no discount label.
            if (cost < 1000)
            {
                int discount = (1000 - cost) / 10;
                LabelNode off = new LabelNode();
                off.bold = true;
                off.color = Color.Red;
                off.text = string.Format("{0}% Off", discount);
                off.hAlign = HorizontalAlignment.Right;
                off.textSize = size.Y * .4f;
                addChild(off);

                // The row width adds half a text height as a gap between the price and the
                // discount label.
                offset = goldLabel.size.X + off.size.X + off.textSize / 2;

                // The label is right-aligned, so its right edge marks the right end of the centred
                // row.
                off.position = new Vector2(size.X * .5f + offset / 2, size.Y * .75f);
            }
            goldLabel.position = new Vector2(size.X * .5f - offset / 2, size.Y * .75f);
        }

        public override void touchBegan(TouchLocation touch)
        {
            base.touchBegan(touch);

            color.A = 178;
        }

        public override void touchEnded(TouchLocation touch, bool contains)
        {
            base.touchEnded(touch, contains);
            color.A = 127;
        }
    }

    /// <summary>
    /// A news row that toggles between a one-line summary and the full paragraph. Both sit at the
    /// same position and are swapped by alpha, while `size` grows or shrinks to match.
    /// </summary>
    public class NewsDisplay : SquareNode
    {
        /// <summary>
        /// Guards `open` and `close` so calling either twice has no further effect.
        /// </summary>
        bool _open;
        /// <summary>
        /// The collapsed size given to the constructor; `close()` restores it.
        /// </summary>
        Vector2 normSize;
        LabelNode short_message;
        ParagraphNode message;

        public NewsDisplay(Vector2 size, NewsItem item)
            : base(size)
        {
            normSize = size;
            color = Color.Black;
            color.A = 127;

            touchable = true;
            anchorPoint = new Vector2(0, 0);


            SpriteNode image = new SpriteNode(TextureLibrary.texture(item.Image));
            // The image is scaled to 80% of the row height and centred in a square of the row
            // height at the left edge.
            image.scale = new Vector2(size.Y * .8f / image.texture.Height);
            image.position = new Vector2(size.Y * .5f, size.Y * .5f);
            addChild(image);

            float offsetX = image.position.X + image.size.X * .5f;

            LabelNode titleNode = new LabelNode();
            titleNode.text = item.Title;
            titleNode.outlined = true;
            titleNode.bold = true;
            titleNode.textSize = size.Y * .3f;
            titleNode.vAlign = VerticalAlignment.Top;
            titleNode.hAlign = HorizontalAlignment.Left;
            titleNode.position = new Vector2(offsetX, size.Y * .1f);
            addChild(titleNode);


            string msg = item.Message;
            int MAX_CHAR = 40;

            // Longer messages are cut to 37 characters plus "...", so the summary never exceeds 40
            // characters.
            if (msg.Length > MAX_CHAR)
            {
                msg = msg.Substring(0, MAX_CHAR - 3) + "...";
            }

            short_message = new LabelNode();
            short_message.text = msg;

            short_message.bold = true;
            short_message.color = Color.LightGray;
            short_message.textSize = size.Y * .2f;
            short_message.vAlign = VerticalAlignment.Top;
            short_message.hAlign = HorizontalAlignment.Left;
            short_message.position = new Vector2(offsetX, size.Y * .6f);
            addChild(short_message);

            // The full text wraps at 70% of the row width and starts hidden, at the summary's
            // position.
            message = new ParagraphNode();
            message.paragraphWidth = size.X * .7f;
            message.text = item.Message;
            message.bold = true;
            message.color = Color.LightGray;
            message.textSize = size.Y * .2f;
            message.vAlign = VerticalAlignment.Top;
            message.hAlign = HorizontalAlignment.Left;
            message.position = new Vector2(offsetX, size.Y * .6f);
            message.alpha = 0;
            addChild(message);
        }

        public void open()
        {
            if (!_open)
            {
                _open = true;
                // The new height keeps the top 70% of the collapsed row and adds the wrapped
                // paragraph's height. With normSize.Y = 120 and a paragraph 90 tall, the row
                // becomes 84 + 90 = 174.
                size = new Vector2(normSize.X, normSize.Y * .7f + message.size.Y);

                message.alpha = 1;
                short_message.alpha = 0;
            }
        }

        public void close()
        {
            if (_open)
            {
                _open = false;
                size = normSize;

                message.alpha = 0;
                short_message.alpha = 1;
            }
        }

        public override void touchBegan(TouchLocation touch)
        {
            base.touchBegan(touch);

            color.A = 178;
        }

        public override void touchEnded(TouchLocation touch, bool contains)
        {
            base.touchEnded(touch, contains);
            color.A = 127;

        }
    }
}
