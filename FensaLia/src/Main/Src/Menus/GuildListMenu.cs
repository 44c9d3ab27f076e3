/*
 * Shows a scrollable guild roster and lets officers and above kick, promote or demote lower-ranked
 * members. The constructor sorts the caller's members list by rank, highest first, and builds one
 * GuildMemberDisplay row per member inside a ScrollNode; each row calls back into kick, promote or
 * demote on this menu. Those methods show a loading overlay, register a GUILDMODIFYRESPONSE
 * handler and send a GuildModifyPacket; on success they edit members and rebuild every row. The
 * overlay is created only in onAdd because it needs the scene, so the actions and dispose expect
 * the menu to have been added first.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using FensaLia.Networking;
using FensaLia.Networking.Packets.Utils;
using FensaLia.Main.Engine;
using FensaLia.Main.Engine.Textures;
using FensaLia.Networking.Packets;
using FensaLia.Networking.Packets.Servers;
using FensaLia.Networking.Packets.Clients;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Src.CustomNodes;
using FensaLia.Main.Engine.Actions;
using FensaLia.Data;

namespace FensaLia.Main.Src.Menus
{
    public class GuildListMenu : Node
    {
        private LoadingOverlay loading;
        /// <summary>
        /// The list passed in by the caller, sorted and edited in place.
        /// </summary>
        private List<SimpleGuildMember> members;
        private ScrollNode scroll;
        private GuildMemberDisplay[] displays;
        private Vector2 size;
        /// <summary>
        /// True when the viewer's rank is Officer or higher; rows get controls only if this holds.
        /// </summary>
        private bool canControl;
        /// <summary>
        /// Compared against each member's rank so controls appear only for members strictly below
        /// the viewer; playerName likewise picks out the viewer's own row.
        /// </summary>
        private GuildRank playerRank;
        private string playerName;

        public GuildListMenu(Vector2 size, List<SimpleGuildMember> members, SimpleGuildMember player)
        {
            this.size = size;
            this.members = members;

            canControl = player.Rank >= GuildRank.Officer;
            playerRank = player.Rank;
            playerName = player.Name;

            layer = 40f;
            // A backdrop 10% larger than the menu, centred, dims what lies behind at 0.8 alpha.
            var bg = new SquareNode(size * 1.1f);
            bg.color = Color.Black;
            bg.alpha = 0.8f;
            bg.touchable = true;
            bg.position = size / 2f;
            addChild(bg);

            scroll = new ScrollNode(size);
            addChild(scroll);

            var close = new LabelNode();
            close.bold = true;
            close.text = "Close";
            close.textSize = size.Y * 0.14f;
            close.hAlign = HorizontalAlignment.Right;
            close.position = new Vector2(size.X * 0.9f, size.Y * 0.1f);
            close.touchable = true;
            // Close acts on any touch end without checking the flag c, removing and disposing the
            // whole menu.
            close.onTouchEnd = (n, t, c) =>
            {
                removeFromParent();
                dispose();
            };
            scroll.addChild(close);

            // Sorting must come before showMembers, since row numbers and stripe colours follow
            // list order.
            sortMembers();
            showMembers();
        }

        private void sortMembers()
        {
            // Compares b to a, giving descending order by the rank's underlying value.
            members.Sort((a, b) => b.Rank.CompareTo(a.Rank));
        }

        private void showMembers()
        {
            // Old rows are disposed before the array is replaced, so each rebuild after a change
            // starts from fresh rows.
            if (displays != null)
            {
                foreach (var disp in displays)
                    disp.dispose();
            }
            // Rows are full width and a tenth of the menu height; the first starts at 20% of the
            // height, below Close.
            var size = new Vector2(this.size.X, this.size.Y * 0.1f);
            displays = new GuildMemberDisplay[members.Count];
            for (int i = 0; i < displays.Length; i++)
            {
                // Controls go only to rows whose member ranks strictly below the viewer, and only
                // if canControl; the row index passed in is 1-based.
                var disp = new GuildMemberDisplay(members[i], size, i + 1, canControl ? members[i].Rank < playerRank : false, members[i].Name == playerName, this);
                disp.position.Y = this.size.Y * 0.2f + size.Y * i;
                displays[i] = disp;
                scroll.addChild(disp);
            }
            // Example: a menu height of 600 gives 60-pixel rows and a 120-pixel header, so 5
            // members make contentSize 120 + 300 = 420.
            scroll.contentSize = this.size.Y * 0.2f + displays.Length * size.Y;
        }

        public override void onAdd()
        {
            base.onAdd();
            // The overlay is built here, not in the constructor, because scene is only available
            // once the menu is attached.
            loading = new LoadingOverlay(scene);
            scene.addChild(loading);
        }

        /// <summary>
        /// Assumes onAdd ran, since loading is created there.
        /// </summary>
        public override void dispose()
        {
            base.dispose();
            loading.dispose();
        }

        /// <summary>
        /// Registers the response handler before sending the request so the reply has a handler
        /// waiting. On success the member is removed and the rows rebuilt; otherwise the server's
        /// error text is shown. The overlay is dismissed in both cases.
        /// </summary>
        public void kick(SimpleGuildMember member)
        {
            loading.show();
            PacketHandler.AddHandler(PacketType.GUILDMODIFYRESPONSE, Packet =>
            {
                GuildModifyResponsePacket resp = Packet as GuildModifyResponsePacket;
                if (resp.Success)
                {
                    // Remove drops the first entry equal to member.
                    members.Remove(member);
                    sortMembers();
                    showMembers();
                }
                else
                {
                    MainGame.Message(new MessageInfo("Error", resp.Error, null, "Okay"));
                }
                loading.dismiss();
                return true;
            });
            Client.shared.Send(new GuildModifyPacket
            {
                Action = GuildModifyAction.KICK,
                Name = member.Name
            });
        }

        /// <summary>
        /// Promotion raises the member's rank value by one. Promoting a Leader also sets the
        /// viewer's own entry to Leader, matching the confirm text saying that promoting to founder
        /// demotes the viewer.
        /// </summary>
        public void promote(SimpleGuildMember member)
        {
            loading.show();
            PacketHandler.AddHandler(PacketType.GUILDMODIFYRESPONSE, Packet =>
            {
                GuildModifyResponsePacket resp = Packet as GuildModifyResponsePacket;
                MainGame.Log("Promote Response: " + resp.Success, true);
                if (resp.Success)
                {
                    if (member.Rank == GuildRank.Leader)
                    {
                        for (int i = 0; i < members.Count; i++)
                        {
                            if (members[i].Name == playerName)
                            {
                                // The entry is read into a local, changed and stored back, so the
                                // list itself holds the new rank.
                                SimpleGuildMember chg = members[i];
                                chg.Rank = GuildRank.Leader;
                                members[i] = chg;
                                break;
                            }
                        }
                    }
                    for (int i = 0; i < members.Count; i++)
                    {
                        if (members[i].Name == member.Name)
                        {
                            SimpleGuildMember chg = members[i];
                            // Rank is stepped through its byte value, so a Leader becomes the next
                            // rank up.
                            chg.Rank = (GuildRank)((byte)chg.Rank + 1);
                            members[i] = chg;
                            break;
                        }
                    }
                    sortMembers();
                    showMembers();
                }
                else
                {
                    MainGame.Message(new MessageInfo("Error", resp.Error, null, "Okay"));
                }
                loading.dismiss();
                return true;
            });
            Client.shared.Send(new GuildModifyPacket
            {
                Action = GuildModifyAction.PROMOTE,
                Name = member.Name
            });
        }

        /// <summary>
        /// After a successful reply, lowers the matched member's rank value by one, then re-sorts
        /// and rebuilds; a failure shows the server's error.
        /// </summary>
        public void demote(SimpleGuildMember member)
        {
            loading.show();
            PacketHandler.AddHandler(PacketType.GUILDMODIFYRESPONSE, Packet =>
            {
                GuildModifyResponsePacket resp = Packet as GuildModifyResponsePacket;
                MainGame.Log("Demote Response: " + resp.Success, true);
                if (resp.Success)
                {
                    for (int i = 0; i < members.Count; i++)
                    {
                        if (members[i].Name == member.Name)
                        {
                            SimpleGuildMember chg = members[i];
                            chg.Rank = (GuildRank)((byte)chg.Rank - 1);
                            members[i] = chg;
                            break;
                        }
                    }
                    sortMembers();
                    showMembers();
                }
                else
                {
                    MainGame.Message(new MessageInfo("Error", resp.Error, null, "Okay"));
                }
                loading.dismiss();
                return true;
            });
            Client.shared.Send(new GuildModifyPacket
            {
                Action = GuildModifyAction.DEMOTE,
                Name = member.Name
            });
        }

        /// <summary>
        /// One roster row: a striped background, a numbered name, a rank icon and, when allowed,
        /// Kick, promote and demote buttons that call back into the owning menu.
        /// </summary>
        private class GuildMemberDisplay : Node
        {
            private GameObjectNode rank;
            private LabelNode name;

            public GuildMemberDisplay(SimpleGuildMember member, Vector2 size, int index, bool hasControls, bool isPlayer, GuildListMenu menu)
            {
                var bg = new SquareNode(size);
                bg.anchorPoint = Vector2.Zero;
                // The viewer's row is light grey; other rows alternate by 1-based index, with even
                // rows lighter than odd.
                bg.color = isPlayer ? new Color(0.5f, 0.5f, 0.5f) : index % 2 == 0 ? new Color(0.3f, 0.3f, 0.3f) : new Color(0.2f, 0.2f, 0.2f);
                bg.alpha = 0.5f;
                bg.layer = -1f;
                addChild(bg);

                name = new LabelNode();
                name.text = index + ". " + member.Name;
                name.textSize = size.Y * 0.8f;
                name.bold = true;
                name.hAlign = HorizontalAlignment.Left;
                // The single-value Vector2 places the name half a row height in from the left and
                // centres it vertically.
                name.position = new Vector2(size.Y / 2f);
                addChild(name);

                rank = new GameObjectNode();
                rank.setup("Blank", 0);
                rank.alt = TextureLibrary.GuildRanks;
                // The icon is a 40-pixel cell of the GuildRanks atlas picked by rankSource. It is
                // scaled to 80% of the row height and placed after the name with a gap of 0.3 row
                // heights.
                rank.src = rankSource((byte)member.Rank);
                rank.scale = new Vector2(size.Y * 0.8f / rank.src.Height);
                rank.anchorPoint.X = 0f;
                rank.position = new Vector2(name.position.X + name.size.X + size.Y * 0.3f, name.position.Y);
                addChild(rank);

                if (hasControls)
                {
                    var kickBtn = new LabelNode();
                    kickBtn.text = "Kick";
                    kickBtn.textSize = size.Y * 0.7f;
                    kickBtn.bold = true;
                    kickBtn.hAlign = HorizontalAlignment.Right;
                    // Buttons are laid out right to left: Kick right-aligned near the row's right
                    // edge, then the promote arrow, then the demote arrow, with half a row height
                    // between them.
                    kickBtn.position = new Vector2(size.X - size.Y * 0.9f, size.Y / 2f);
                    kickBtn.touchable = true;
                    kickBtn.onTouchEnd = (n, t, c) =>
                    {
                        if (c)
                        {
                            menu.kick(member);
                        }
                    };
                    addChild(kickBtn);

                    var promoteBtn = new SpriteNode(TextureLibrary.arrow);
                    promoteBtn.scale = new Vector2(size.Y * 0.7f / promoteBtn.texture.Height);
                    promoteBtn.position = new Vector2(kickBtn.position.X - kickBtn.size.X - promoteBtn.size.X / 2 - size.Y * 0.5f, size.Y / 2f);
                    promoteBtn.touchable = true;
                    // Arrows turn grey while pressed and go back to white on release.
                    promoteBtn.onTouchBegan = (n, t) =>
                    {
                        n.color = Color.Gray;
                    };
                    promoteBtn.onTouchEnd = (n, t, c) =>
                    {
                        n.color = Color.White;
                        if (c)
                        {
                            // Promoting a Leader asks for confirmation first; only button 0, Yes,
                            // goes ahead.
                            if (member.Rank == GuildRank.Leader)
                            {
                                MainGame.Message(new MessageInfo("Are you sure?", string.Format("Promoting {0} to founder will demote you to leader", member.Name), button =>
                                {
                                    if (button == 0)
                                    {
                                        menu.promote(member);
                                    }
                                }, "Yes", "No"));
                            }
                            else
                            {
                                menu.promote(member);
                            }
                        }
                    };
                    // Founders get no promote arrow and Initiates no demote arrow.
                    promoteBtn.hidden = member.Rank == GuildRank.Founder;
                    addChild(promoteBtn);

                    var demoteBtn = new SpriteNode(TextureLibrary.arrow);
                    demoteBtn.scale = new Vector2(size.Y * 0.7f / demoteBtn.texture.Height);
                    demoteBtn.position = new Vector2(promoteBtn.position.X - promoteBtn.size.X - size.Y * 0.5f, size.Y / 2f);
                    demoteBtn.touchable = true;
                    // Demote reuses the arrow texture rotated half a turn so it points the other
                    // way.
                    demoteBtn.rotation = Angle.PI;
                    demoteBtn.onTouchBegan = (n, t) =>
                    {
                        n.color = Color.Gray;
                    };
                    demoteBtn.onTouchEnd = (n, t, c) =>
                    {
                        n.color = Color.White;
                        if (c)
                        {
                            menu.demote(member);
                        }
                    };
                    demoteBtn.hidden = member.Rank == GuildRank.Initiate;
                    addChild(demoteBtn);
                }
            }

            /// <summary>
            /// Maps a rank level to its atlas cell. Cells run right to left, so level 4 is at x = 0
            /// and level 1 at x = 120, while -1 yields a 1x1 rectangle.
            /// </summary>
            private Rectangle rankSource(int level)
            {
                if (level == -1)
                {
                    return new Rectangle(0, 0, 1, 1);
                }
                return new Rectangle((4 - level) * 40, 0, 40, 40);
            }
        }
    }
}
