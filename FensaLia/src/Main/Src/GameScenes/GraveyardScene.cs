/*
 * Builds a graveyard screen listing the current character's past deaths and lets the player pay to
 * revive one. The constructor lays out a header bar and a scroll area, registers packet handlers
 * and sends a GetDeathsPacket. handleDeaths then fills the scroll with one DeathDisplay row per
 * death. A revive tap starts a chain of handlers: the revive response, then, on success, a load
 * request whose MAPINFO reply moves to the game scene. Gold and character info arriving meanwhile
 * update the header label and Globals.characters.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Src.CustomNodes;
using FensaLia.Main.Engine.Scenes;
using FensaLia.Main.Engine.Textures;

using FensaLia.Data;

using FensaLia.Networking;
using FensaLia.Networking.Packets;
using FensaLia.Networking.Packets.Clients;
using FensaLia.Networking.Packets.Servers;
using FensaLia.Networking.Packets.Utils;

using FensaLia.Main.Src.Menus;

namespace FensaLia.Main.Src.GameScenes {
	public class GraveyardScene : Scene {
		public CurrencyLabel gold;
		public LoadingOverlay loading;

		public ScrollNode scroll;

		/// <summary>
		/// Unregisters the CHARINFO and UPDATEGOLD handlers that the constructor added.
		/// </summary>
		public override void dispose() {
			base.dispose();
			loading.dispose();
			PacketHandler.RemoveHandler(PacketType.CHARINFO, handleCharInfo);
			PacketHandler.RemoveHandler(PacketType.UPDATEGOLD, handleUpdateGold);
		}

		public GraveyardScene(Vector2 size):base(size) {
			loading = new LoadingOverlay(this);
			addChild(loading);

			// The width is split into quarters and labels are centred in them. For a width of 800,
			// w is 200, so Back sits at x 100 and the gold label at 600.
			float w = size.X / 4;
			LabelNode back = new LabelNode();
			back.textSize = size.Y * 0.08f;
			back.position = new Vector2(w - w / 2, size.Y * 0.1f);
			back.text = "Back";
			back.bold = true;
			back.touchable = true;
			back.onTouchEnd = delegate (Node n, TouchLocation t, bool c) {
				if (c)
					MainGame.FadeTo(new MainMenuScene(size)); 
			};
			addChild(back);

			// Starts from the locally stored gold, then follows UPDATEGOLD packets through
			// handleUpdateGold.
			gold = new CurrencyLabel(size.Y * 0.08f, true);
			gold.position = new Vector2((w * 4) - w, size.Y * 0.1f);
			gold.value = Globals.characters.currentGold;
			addChild(gold);

			BackgroundSprite s = new BackgroundSprite(this);
			addChild(s);
			SpriteNode blocker = new SpriteNode(TextureLibrary.MenuBlocker);
			blocker.scale = s.scale;
			blocker.layer = -1;
			blocker.touchable = true;
			blocker.anchorPoint = default(Vector2);
			addChild(blocker);
			// The crop height is in texture pixels, so the screen height is divided by the scale.
			// That makes the blocker cover the top 20% of the screen, where the scroll area below
			// begins.
			blocker.crop.Height = (int)(size.Y * 0.2f / blocker.scale.Y);
			// Tints the blocker with the same dim colour and alpha as the background, sized to the
			// cropped height.
			blocker.addChild(new SquareNode(new Vector2(blocker.texture.Width, blocker.crop.Height)) {
				alpha = s.backDim.alpha,
				color = s.backDim.color,
				anchorPoint = default(Vector2)
			});

			scroll = new ScrollNode(new Vector2(size.X, size.Y * 0.8f));
			float offset = size.Y * 0.2f;
			scroll.position.Y = offset;
			// Layer -2 puts the scroll below the blocker's -1 in the scene's layer order.
			scroll.layer = -2;
			addChild(scroll);

			// The handlers are registered before the request is sent, so the DEATHS reply is not
			// missed.
			PacketHandler.AddHandler(PacketType.DEATHS, handleDeaths);
			PacketHandler.AddHandler(PacketType.CHARINFO, handleCharInfo);
			PacketHandler.AddHandler(PacketType.UPDATEGOLD, handleUpdateGold);
			Client.shared.Send(new GetDeathsPacket());
		}

		bool handleUpdateGold(Packet packet) {
			var p = packet as UpdateGoldPacket;

			gold.value = p.gold;

			return false;
		}
		bool handleDeaths(Packet packet) {
			DeathsPacket netPacket = packet as DeathsPacket;

			// Each row is the full width and 15% of the height. For a height of 1000, rows are 150
			// tall, row i is centred at 150*i + 75, and contentSize is the count times 150.
			Vector2 deathSize = new Vector2(size.X, size.Y * 0.15f);
			for(int i = 0; i < netPacket.Deaths.Length; i++) {
				// dd is declared before it is assigned so that the revive delegate can capture it.
				// The delegate reads dd.death.Id only later, when the row is tapped, and by then
				// dd has been assigned.
				DeathDisplay dd = null;
				dd = new DeathDisplay(netPacket.Deaths[i], deathSize, delegate () {
					loading.show();
					Client.shared.Send(new RevivePacket() {
						id = dd.death.Id,
						discount = false
					});
					// Loading stays visible until this response arrives. On failure it is
					// dismissed here; on success it is dismissed by the MAPINFO handler.
					PacketHandler.AddHandler(PacketType.REVIVERESP, delegate (Packet pkt) {
						var rPkt = pkt as ReviveResponsePacket;
						MainGame.Log("Revive Response Received, Status: " + rPkt.status, true);

						if(rPkt.status == ReviveStatus.Success) {
							// Records the revived character as the loaded one before asking the
							// server to load it.
							Globals.loadedChar = rPkt.charId;
							Client.shared.Send(new LoadPacket() {
								charId = rPkt.charId
							});
						} else {
							loading.dismiss();
							MessageInfo mi = new MessageInfo();
							mi.title = "Error";
							mi.message = statusMessage(rPkt.status);
							// Only a GoldError offers a second button. Index 1 of that array, "Get
							// More", opens the gold purchase menu on layer 40.
							mi.buttons = rPkt.status == ReviveStatus.GoldError ? new string[] {
								"Ok",
								"Get More"
							} : new string[] { "Ok" };
							mi.call = delegate (int index) {
								if(index == 1) {
									BuyGoldMenu bgm = new BuyGoldMenu(size);
									bgm.layer = 40;
									addChild(bgm);
								}
							};
							MainGame.Message(mi);
						}

						// This MAPINFO handler is only added after a successful revive, where the
						// load request was sent, so it waits for the map of the revived character.
						if(rPkt.status == ReviveStatus.Success)
						PacketHandler.AddHandler(PacketType.MAPINFO, delegate (Packet p) {
							loading.dismiss();
							MainGame.FadeTo(new GameScene(p as MapInfoPacket, size));
							return true;
						});
                        return true;
					});
				});
				dd.position.Y = deathSize.Y * i + deathSize.Y / 2;
				scroll.addChild(dd);
			}
			scroll.contentSize = netPacket.Deaths.Length * deathSize.Y;
			return true;
		}

		/// <summary>
		/// Maps a failed revive status to message text. Any status not listed, including Success,
		/// gets the generic message.
		/// </summary>
		string statusMessage(ReviveStatus s) {
			switch (s) {
				case ReviveStatus.Invalid:
					return "Invalid action";
				case ReviveStatus.NoRoom:
					return "Not enough character slots, kill your current character or purchase another slot";
				case ReviveStatus.GoldError:
					return "Not enough gold";
				default:
					return "An unknown error occured";
			}
		}

		bool handleCharInfo(Packet packet) {
			Globals.characters = packet as CharacterInfoPacket;
			return true;
		}
	}

	/// <summary>
	/// One row showing a single death: character sprite, four equipment slots, killer, glory and,
	/// if reviving costs anything, a Revive button with its price.
	/// </summary>
	public class DeathDisplay : Node {
		public DeathInfo death;
		CharacterNode sprite;
		ItemNode[] items;
		LabelNode name;
		CurrencyLabel glory;
		public Vector2 size;
		public DeathDisplay(DeathInfo death, Vector2 size, Callback onRevive) {
			this.death = death;
			this.size = size;

			SquareNode back = new SquareNode(size);
			back.color = Color.Black;
			back.alpha = 0.3f;
			back.layer = -2;
			// Moved right by half the row width. The other children are placed from x = 0
			// rightwards.
			back.position.X = size.X / 2;
			addChild(back);

			sprite = new CharacterNode(size.Y * 0.8f, death.Type, death.Skin, death.Mask1, death.Mask2);
			ObjStruct ob = DataLibrary.objects[death.Type];
			sprite.anchorPoint.X = 0;
			sprite.position.X = size.Y * 0.1f;
			addChild(sprite);

			float itemSize = size.Y * 0.6f;
			items = new ItemNode[4];
			for(int i = 0;i < items.Length;i++) {
				ItemNode item = new ItemNode(Item.Blank, SlotType.generic);
				item.scale = new Vector2(itemSize / item.src.Height);
				// Slots are 60% of the row height and spaced 1.2 slots apart after a 1.2-height
				// left margin. With a height of 150, itemSize is 90, slot 0 is at x 225, slot 1 at
				// 333, and y is 67.5 - 45 = 22.5. death.Equips must hold at least four entries.
				item.position = new Vector2((size.Y * 1.2f) + itemSize / 2 + itemSize * 1.2f * i, (size.Y * 0.45f) - itemSize / 2);
				item.setItem(death.Equips[i]);
				addChild(item);
				items[i] = item;
			}

			name = new LabelNode();
			name.bold = true;
			name.hAlign = HorizontalAlignment.Left;
			name.vAlign = VerticalAlignment.Top;
			name.textSize = size.Y * 0.3f;
			name.position = new Vector2(size.Y * 1.2f, -size.Y * 0.45f);
			ObjStruct userKilled = null;
			// The killer id is looked up first among objects, then among tiles; if neither has it,
			// the row shows "Unknown".
			if (DataLibrary.objects.ContainsKey(death.Killer)) {
				userKilled = DataLibrary.objects[death.Killer];
			} else if (DataLibrary.tiles.ContainsKey(death.Killer)) {
				userKilled = DataLibrary.tiles[death.Killer];
			}
			// The cast to object gives both branches of the conditional a common type for the
			// string concatenation.
			name.text = "Killed by " + (userKilled == null ? "Unknown" : (object)userKilled.Id);
			addChild(name);

			glory = new CurrencyLabel(size.Y / 2, false);
			glory.value = death.Glory;
			glory.position.X = size.X * 0.5f;
			addChild(glory);

			// A Revive button appears only when the revive cost is above zero, and its callback is
			// the revive chain built in handleDeaths.
			if(death.ReviveCost > 0) {
				LabelNode revive = new LabelNode();
				revive.bold = true;
				revive.textSize = size.Y * 0.45f;
				revive.position = new Vector2(size.X * 0.85f, -size.Y * 0.25f);
				revive.text = "Revive";
				revive.touchable = true;
				revive.onTouchEnd = delegate (Node n, TouchLocation t, bool c) {
					if (c)
						onRevive();
				};
				addChild(revive);
				CurrencyLabel cost = new CurrencyLabel(size.Y * 0.4f, true);
				cost.value = death.ReviveCost;
				// The cost label sits one text height below Revive and is shifted left by half its
				// own width.
				cost.position = revive.position + new Vector2(-cost.size.X / 2, revive.textSize);
				addChild(cost);
			}
		}
	}
}
