/*
 * Shows a leaderboard of heroes with All, Month and Week tabs. Each tab press clears the rows,
 * then either fills them from a per-type cache or shows loading and sends a GetLeaderboardPacket.
 * handleLeaderboard stores each reply in the cache by its type and fills the rows. Ten HeroDisplay
 * rows are created once and reused, with unused rows hidden.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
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

namespace FensaLia.Main.Src.GameScenes {
	public class HeroesScene : Scene {
		public LoadingOverlay loading;

		public ScrollNode scroll;

		HeroDisplay[] displays;
		LabelNode all, month, week;

		/// <summary>
		/// Cache of leaderboard results by type; a tab that has already been loaded is redrawn from
		/// here without a new request.
		/// </summary>
		Dictionary<LeaderboardType, Hero[]> heroes = new Dictionary<LeaderboardType, Hero[]>();

		public HeroesScene(Vector2 size):base(size) {
			loading = new LoadingOverlay(this);
			addChild(loading);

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

			all = new LabelNode();
			all.textSize = size.Y * 0.08f;
			// Tabs follow the same quarter layout as Back. For a width of 800, All is at 300,
			// Month at 500 and Week at 700.
			all.position = new Vector2((w * 2) - w / 2, size.Y * 0.1f);
			all.text = "All";
			all.bold = true;
			all.touchable = true;
			// Each tab whitens itself, greys the other two and then selects its board.
			all.onTouchEnd = delegate (Node n, TouchLocation t, bool c) {
				if (c) {
					all.color = Color.White;
					week.color = Color.LightGray;
					month.color = Color.LightGray;
					select(LeaderboardType.AllTime);
				}
			};
			addChild(all);

			month = new LabelNode();
			month.textSize = size.Y * 0.08f;
			month.position = new Vector2((w * 3) - w / 2, size.Y * 0.1f);
			month.text = "Month";
			month.bold = true;
			month.color = Color.LightGray;
			month.touchable = true;
			month.onTouchEnd = delegate (Node n, TouchLocation t, bool c) {
				if (c) {
					all.color = Color.LightGray;
					week.color = Color.LightGray;
					month.color = Color.White;
					select(LeaderboardType.Month);
				}
			};
			addChild(month);

			week = new LabelNode();
			week.textSize = size.Y * 0.08f;
			week.position = new Vector2((w * 4) - w / 2, size.Y * 0.1f);
			week.text = "Week";
			week.bold = true;
			week.color = Color.LightGray;
			week.touchable = true;
			week.onTouchEnd = delegate (Node n, TouchLocation t, bool c) {
				if (c) {
					all.color = Color.LightGray;
					week.color = Color.White;
					month.color = Color.LightGray;
					select(LeaderboardType.Week);
				}
			};
			addChild(week);

			BackgroundSprite s = new BackgroundSprite(this);
			addChild(s);
			SpriteNode blocker = new SpriteNode(TextureLibrary.MenuBlocker);
			blocker.scale = s.scale;
			blocker.layer = -1;
			blocker.touchable = true;
			blocker.anchorPoint = default(Vector2);
			addChild(blocker);
			blocker.crop.Height = (int)(size.Y * 0.2f / blocker.scale.Y);
			blocker.addChild(new SquareNode(new Vector2(blocker.texture.Width, blocker.crop.Height)) {
				alpha = s.backDim.alpha,
				color = s.backDim.color,
				anchorPoint = default(Vector2)
			});

			scroll = new ScrollNode(new Vector2(size.X, size.Y * 0.8f));
			float offset = size.Y * 0.2f;
			scroll.position.Y = offset;
			scroll.layer = -2;
			addChild(scroll);

			Vector2 deathSize = new Vector2(size.X, size.Y * 0.15f);
			// A fixed pool of ten rows is reused for every tab; set fills them in order.
			displays = new HeroDisplay[10];
			for(int i = 0;i < displays.Length;i++) {
				HeroDisplay dd = new HeroDisplay(deathSize);
				dd.position.Y = deathSize.Y / 2 + deathSize.Y * i;
				scroll.addChild(dd);
				displays[i] = dd;
			}

			loading.show();
			// The handler is registered before select sends the first request, so the first reply
			// cannot be missed.
			PacketHandler.AddHandler(PacketType.LEADERBOARDRESP, handleLeaderboard);

			// The cache is still empty at this point, so this always sends the All Time request.
			select(LeaderboardType.AllTime);
		}

		public override void dispose() {
			base.dispose();
			loading.dispose();
			PacketHandler.RemoveHandler(PacketType.LEADERBOARDRESP, handleLeaderboard);
		}

		void clear() {
			for (int i = 0; i < displays.Length; i++)
				displays[i].setHero(null);
		}

		/// <summary>
		/// Clearing first means the rows are blank while a request is pending. A cached type
		/// returns early without showing loading.
		/// </summary>
		void select(LeaderboardType type) {
			clear();
			if(heroes.ContainsKey(type)) {
				set(heroes[type]);
				return;
			}

			loading.show();
			Client.shared.Send(new GetLeaderboardPacket() {
				type = type
			});
		}

		/// <summary>
		/// Rows past the end of hs are hidden. contentSize follows hs.Length times the row height,
		/// for example 7 heroes at 150 each give 1050.
		/// </summary>
		void set(Hero[] hs) {
			for (int i = 0; i < displays.Length; i++) {
				if (i < hs.Length)
					displays[i].setHero(hs[i]);
				else
					displays[i].setHero(null);
			}
			scroll.contentSize = hs.Length * displays[0].size.Y;
		}

		/// <summary>
		/// Every reply is cached under its own type, then shown in the rows.
		/// </summary>
		bool handleLeaderboard(Packet packet) {
			loading.dismiss();
			var p = packet as LeaderboardResponsePacket;

			heroes[p.type] = p.heroes;
			set(p.heroes);

			return false;
		}
	}

	/// <summary>
	/// A reusable leaderboard row. It is built hidden with blank items and is shown or hidden by
	/// setHero.
	/// </summary>
	public class HeroDisplay : Node {
		public Hero? hero;
		CharacterNode sprite;
		ItemNode[] items;
		LabelNode name;
		CurrencyLabel glory;
		public Vector2 size;
		public HeroDisplay(Vector2 size) {
			this.size = size;

			SquareNode back = new SquareNode(size);
			back.color = Color.Black;
			back.alpha = 0.3f;
			back.layer = -2;
			back.position.X = size.X / 2;
			addChild(back);

			sprite = new CharacterNode(size.Y * 0.8f, 512, -1, -1, -1);
			sprite.anchorPoint.X = 0;
			sprite.position.X = size.Y * 0.1f;
			addChild(sprite);

			float itemSize = size.Y * 0.6f;
			items = new ItemNode[4];
			for (int i = 0; i < items.Length; i++) {
				ItemNode item = new ItemNode(Item.Blank, SlotType.generic);
				item.scale = new Vector2(itemSize / item.src.Height);
				item.position = new Vector2((size.Y * 1.2f) + itemSize / 2 + itemSize * 1.2f * i, (size.Y * 0.45f) - itemSize / 2);
				addChild(item);
				items[i] = item;
			}

			name = new LabelNode();
			name.bold = true;
			name.hAlign = HorizontalAlignment.Left;
			name.vAlign = VerticalAlignment.Top;
			name.textSize = size.Y * 0.3f;
			name.position = new Vector2(size.Y * 1.2f, -size.Y * 0.45f);
			addChild(name);

			glory = new CurrencyLabel(size.Y / 2, false);
			glory.position.X = size.X * 0.7f;
			addChild(glory);

			// Starts hidden until setHero receives a value.
			hidden = true;
		}

		/// <summary>
		/// A null hero hides the row and leaves its children as they were. A value rebuilds the
		/// sprite, items, text and glory from that hero.
		/// </summary>
		public void setHero(Hero? hero) {
			this.hero = hero;
			if(!hero.HasValue) {
				hidden = true;
				return;
			}
			hidden = false;

			Hero h = hero.Value;
			sprite.change(size.Y * 0.8f, h.type, h.skin, h.mask1, h.mask2);
			// Reapplied after change so the sprite stays left-anchored at the row's margin.
			sprite.anchorPoint.X = 0;
			// Runs over h.equips, so a hero with more than four equips would index past the four
			// item slots.
			for (int i = 0; i < h.equips.Length; i++) {
				items[i].setItem(h.equips[i]);
			}
			// Unlike DeathDisplay, the killer is looked up only in objects, with no tile or
			// unknown fallback.
			name.text = h.name + " killed by " + DataLibrary.objects[h.killer].Id;
			glory.value = h.glory;
			// Placed after the value is set, using glory.size, so the label's right edge lands at
			// 90% of the row width.
			glory.position.X = size.X * 0.9f - glory.size.X;
		}
	}
}
