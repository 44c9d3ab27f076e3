/*
 * Builds the screen shown after the player's character dies, from a DeathPacket: a darkening
 * vignette, the character portrait, the glory earned, and Menu and Revive buttons, all faded in on
 * a staggered timeline. Menu fades to character selection. Revive checks gold and sends a
 * RevivePacket; on a successful REVIVERESP it sends a LoadPacket and waits for MAPINFO to enter a
 * GameScene. A local reviving flag shared by both button closures stops a second action from
 * starting while one is underway. The CHARINFO handler is registered for the node's lifetime and
 * removed in dispose.
 */
using System;
using Microsoft.Xna.Framework;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Engine.Actions;
using FensaLia.Main.Engine.Textures;
using FensaLia.Main.Src.CustomNodes;
using FensaLia.Networking;
using FensaLia.Networking.Packets.Servers;
using FensaLia.Networking.Packets.Clients;
using FensaLia.Networking.Packets;
using FensaLia.Networking.Packets.Utils;
using FensaLia.Data;
using FensaLia.Main.Src.GameObjects;
using FensaLia.Main.Src.GameScenes;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Main.Src.Menus
{
    public class DeathMenu : Node
    {
        /// <summary>
        /// Edge-darkening backdrop built from a shared texture scaled up eightfold.
        /// </summary>
        public SpriteNode fade;

        public DeathMenu(
			DeathPacket pkt, 
			Vector2 size,
			ObjStruct str,
			Player player)
        {
			
			{
				// The texture is an eighth of the larger screen side, and the +2 is added before
				// the int cast and integer division. For 1280x720 that gives (int)1282/8 = 160
				// pixels and radius 80, and the scale of 8 below stretches it back to 1280.
				int dim = (int)(Math.Max(size.X, size.Y) + 2) / 8;
				int radius = dim / 2;
                // The texture is cached in the static SelectCharacterDisplay.fadeT and built only
                // once, so later screens reuse the size generated first.
                if (SelectCharacterDisplay.fadeT == null) 
				{
					SelectCharacterDisplay.fadeT = TextureLibrary.generate(dim, dim, (int x, int y) =>
					{
                        // Alpha grows with the larger of the x and y distances from the centre.
                        // With radius 80, the centre pixel gives 0 (clear) and an edge pixel at
                        // x=0 gives 80/80 = 1, so the black tint darkens the borders into a square
                        // vignette.
                        x = Math.Abs(x - radius);
                        y = Math.Abs(y - radius);
                        float dist = Math.Max(x, y);
                        return Color.White * (dist / radius);
					});
				}
                fade = new SpriteNode(SelectCharacterDisplay.fadeT);
                fade.layer = -1f;
                fade.alpha = 0f;
                fade.run(GAction.fadeIn(0.4f, StepType.easeInSin));
                fade.scale = new Vector2(8f);
                fade.color = Color.Black;
                fade.touchable = true;
                fade.position = size / 2;
                fade.alpha = 0f;
                addChild(fade);
			}

			CharacterNode chr = new CharacterNode(
                size.Y * 0.5f, 
                str.Type,
                player.skin == null ? (short)-1 : player.skin.Type,
                player.mask1,
                player.mask2);
			// Scales the sprite so its source height fills half the screen height; the later
			// scaleTo shrinks it to 0.3 of the height.
			chr.scale = new Vector2(size.Y * 0.5f / chr.src.Height);
			chr.position = size / 2;
			chr.alpha = 0f;
			addChild(chr);

			CurrencyLabel glory = new CurrencyLabel(size.Y * 0.2f, false);
			glory.value = pkt.GloryEarned;
			// Width is measured while value holds the final glory amount, so the label is centred
			// for its final text. The value is then reset to 0 for the count-up animation started
			// below.
			glory.position = new Vector2((size.X) / 2 - glory.size.X / 2, size.Y * 0.52f);
			glory.alpha = 0f;
			glory.value = 0;
			addChild(glory);

            // Shared by both button closures: Menu sets it so Revive can no longer start after
            // leaving, Revive sets it while a request is pending, and the response handler clears
            // it.
            bool reviving = false;

            LabelNode menu = new LabelNode();
            menu.bold = true;
            menu.text = "Menu";
            menu.textSize = size.Y * 0.12f;
			menu.position = new Vector2(size.X * 0.28f, size.Y * 0.75f);
			menu.touchable = true;
			menu.onTouchEnd = (n, t, c) =>
			{
				if (c) 
				{
                    // Buttons ignore taps until fully faded in, which for Menu and Revive is 5
                    // seconds (a 4 s wait plus a 1 s fade).
                    if (menu.alpha < 1f) return;
					reviving = true;
					MainGame.FadeTo(new CharacterSelectionScene(MainGame.currentScene.size));
				}
			};
			menu.alpha = 0f;
			addChild(menu);
			LabelNode revive = new LabelNode();
			revive.bold = true;
			revive.text = "Revive";
			revive.textSize = size.Y * 0.12f;
			revive.position = new Vector2(size.X * 0.72f, size.Y * 0.75f);
			revive.touchable = true;

			revive.onTouchEnd = (n, t, c) => 
			{
				if (c) 
				{
                    if (reviving || revive.alpha < 1f)
                        return;
                    // Gold is checked on the client against ReviveCost before any packet is sent;
                    // a shortfall shows the GoldError dialog with its Get More option.
                    if (((GameScene)scene).map.player.gold < pkt.ReviveCost)
                    {
                        showMessage(ReviveStatus.GoldError);
                        return;
                    }
                    reviving = true;
					LoadingOverlay loading = new LoadingOverlay(scene);
					loading.show();
					var p = new RevivePacket();
                    p.id = pkt.DeathId;
                    p.discount = true;
                    Client.shared.Send(p);
                    // On Success, the response handler registers handleMapInfo and sends a
                    // LoadPacket for resp.charId, also saving that id in Globals.loadedChar; any
                    // other status goes to showMessage. The overlay is dismissed and disposed
                    // either way.
                    PacketHandler.AddHandler(PacketType.REVIVERESP, (Packet packet) =>
                    {
                        reviving = false;
                        loading.dismiss();
                        loading.dispose();
                        var resp = packet as ReviveResponsePacket;
                        if (resp.status == ReviveStatus.Success)
                        {
                            PacketHandler.AddHandler(PacketType.MAPINFO, handleMapInfo);

                            var pkt2 = new Networking.Packets.Clients.LoadPacket();
                            pkt2.charId = resp.charId;
                            Globals.loadedChar = pkt2.charId;
                            Client.shared.Send(pkt2);
                        }
                        else
                        {
                            showMessage(resp.status);
                        }
                        return true;
                    });
				}
			};
			revive.alpha = 0f;
			addChild(revive);

            CurrencyLabel cost = new CurrencyLabel(size.Y * 0.1f, true);
            cost.value = pkt.ReviveCost;
			cost.alpha = 0f;
            addChild(cost);

            LabelNode discount = new LabelNode();
            discount.bold = true;
            discount.text = string.Format("{0}% Off", pkt.Discount);
            discount.hAlign = HorizontalAlignment.Right;
            discount.textSize = size.Y * 0.1f;
            discount.color = Color.Red;
			discount.alpha = 0f;
            addChild(discount);

            // The cost and discount labels form one row centred under Revive. costw adds both
            // widths and a gap of half the text size; cost starts at -costw/2 and the
            // right-aligned discount ends at +costw/2, one text height below.
            float costw = cost.size.X + discount.size.X + discount.textSize / 2;
			cost.position = revive.position + new Vector2(-costw / 2, revive.textSize);
			discount.position = revive.position + new Vector2(costw / 2, revive.textSize);

			// Timeline: the backdrop fades over 2 s. The character fades in at 2 s, then moves up
			// and shrinks from 3 s. Glory, Menu and Revive appear at 4 s, and cost and discount at
			// 5 s.
			fade.run(GAction.fadeIn(2f));
			chr.run(GAction.sequence(
				GAction.wait(2f),
				GAction.fadeIn(1f),
				GAction.group(
					GAction.moveToY(size.Y * 0.25f, 1f),
					GAction.scaleTo(size.Y * 0.3f / chr.src.Height, 1f)
				)
			));
			glory.run(GAction.sequence(
				GAction.wait(4f),
				GAction.fadeIn(0.5f),
				CurrencyLabel.animate(0, pkt.GloryEarned, 2f)
			));
			menu.run(GAction.sequence(
				GAction.wait(4f),
				GAction.fadeIn(1f)
			));
			revive.run(GAction.sequence(
				GAction.wait(4f),
				GAction.fadeIn(1f)
			));
            cost.run(GAction.sequence(
                GAction.wait(5f),
				GAction.fadeIn(1f)
            ));
            discount.run(GAction.sequence(
                GAction.wait(5f),
				GAction.fadeIn(1f)
            ));

            // A negative ReviveCost means no revive is offered: its button and price labels are
            // hidden and Menu is centred.
            if (pkt.ReviveCost < 0)
            {
                cost.hidden = true;
                discount.hidden = true;
                revive.hidden = true;
                menu.position.X = size.X / 2;
            }

            PacketHandler.AddHandler(PacketType.CHARINFO, handleCharInfo);
		}

        public override void dispose()
        {
            // Unregisters the CHARINFO handler added in the constructor.
            base.dispose();
            PacketHandler.RemoveHandler(PacketType.CHARINFO, handleCharInfo);
        }

        /// <summary>
        /// Shows an error dialog for a failed revive. For GoldError, button index 1 (Get More)
        /// opens a BuyGoldMenu at layer 40 on the scene, if the node is still in one.
        /// </summary>
        void showMessage(ReviveStatus status)
        {
            var info = new MessageInfo();
            info.title = "Error";
            info.message = messageForStatus(status);
            info.buttons = status == ReviveStatus.GoldError ? (new string[]{"Ok", "Get More"}) : new string[]{"Ok"};
            info.call = (int index) =>
            {
                if (status == ReviveStatus.GoldError && index == 1)
                {
                    if (scene != null)
                    {
                        var menu = new BuyGoldMenu(scene.size);
                        menu.layer = 40f;
                        scene.addChild(menu);
                    }
                }
            };
            MainGame.Message(info);
        }

        /// <summary>
        /// Statuses without a case, such as Success, map to an empty message.
        /// </summary>
        string messageForStatus(ReviveStatus status)
        {
            switch (status)
            {
                case ReviveStatus.Error: return "Unknown error";
                case ReviveStatus.GoldError: return "Not enough gold";
                case ReviveStatus.Invalid: return "Invalid action";
                case ReviveStatus.NoRoom: return "Not enough character slots, kill your current character or purchase another slot";
            }
            return "";
        }

         /// <summary>
         /// Stores each CHARINFO packet received while the menu exists in Globals.characters.
         /// </summary>
         bool handleCharInfo(Packet packet)
        {
            Globals.characters = packet as CharacterInfoPacket;
			return true;
		}

        /// <summary>
        /// Reached after a successful revive and LoadPacket; replaces the scene with a GameScene
        /// built from the map info.
        /// </summary>
        bool handleMapInfo(Packet packet)
        {
			MainGame.FadeTo(new GameScene(packet as MapInfoPacket, scene.size));
			return true;
		}
    }
}
