/*
 * Runs the in-map play screen. didMove builds the map, two joysticks, the HUD bars and buttons,
 * and the chat, quest and trade widgets. It plays an intro fade, registers a packet handler per
 * server packet type plus Linker listeners, then sends StartUpdatePacket. The handle methods
 * change map and HUD state directly, or queue work (update acks, a goto position) that update()
 * applies on the next frame. Each frame, update() advances the map and UI, sends a MovePacket
 * every MOVE_DELAY ms, moves the player with tile speed and ice sliding, attacks and recenters the
 * map. _stopUpdate freezes that loop, and dispose removes the handlers and listeners didMove
 * added.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using FensaLia.Main.Engine.Scenes;
using FensaLia.Main.Src.CustomNodes;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Data;
using FensaLia.Main.Engine.Actions;
using FensaLia.Main.Src.Menus;
using FensaLia.Networking;
using FensaLia.Networking.Packets;
using System.Collections.Generic;
using System.Linq;
using FensaLia.Networking.Packets.Servers;
using FensaLia.Networking.Packets.Clients;
using FensaLia.Networking.Packets.Utils;
using FensaLia.Main.Engine.Textures;
using FensaLia.Main.Engine;
using FensaLia.Main.Src.GameObjects;
using FensaLia.Main.Src.Menus.Settings;
using FensaLia.Main.Src.Menus.Tabs;
using static FensaLia.Main.Src.CustomNodes.ChatManager;
using FensaLia.Main.Engine.Concurrent;
using FensaLia.Main.Src.Menus.Tooltips;

namespace FensaLia.Main.Src.GameScenes
{
	public class GameScene : Scene
	{				
		/// <summary>
		/// Set from HEALTHUPDATE packets; healthUpdated turns them into the health bar fill and the
		/// shield bar text, and forces both to 0 once dead.
		/// </summary>
		public int playerHealth = 100;
		public int playerShield = 0;

		public Map map;
		/// <summary>
		/// Slots registered through addSlots/removeSlots and hit-tested in insertion order by
		/// slotAt; set to null in dispose.
		/// </summary>
		ConcurrentList<Slot> current_slots = new ConcurrentList<Slot>();
		
		/// <summary>
		/// Map description this scene was built from; a mapName of "Nexus" changes the nexus
		/// button, the resign-active handling and the trade and guild request filters.
		/// </summary>
		MapInfoPacket info;
		
		public JoyStick move;		
		public JoyStick attack;

		public ProgressBar exp;
		public ProgressBar health;
		public ProgressBar mana;
		public ProgressBar shield;

		//buttons
		public SpriteNode nexus;
		public AbilityButton ability;
		public SpriteNode potion;
		public ItemNode nexusImg;
		public ItemNode potionImg;

		public CurrencyLabel gold;
		public CurrencyLabel glory;

		public ChatButton chatButton;
		public SpriteNode soundButton;
		public SpriteNode challengeButton;

		public ChatManager chat;
		public QuestUI quest;
		public LootBoostUI lootBoost;
		
		/// <summary>
		/// True while a tooltip enter or exit animation runs; showTooltip and closeTooltip return
		/// early while it is set, so only one transition runs at a time.
		/// </summary>
		bool _moving = false;
		public ToolTip toolTip;
		
		/// <summary>
		/// Once set, update() only runs base.update and records lastTime. Leaving through the nexus
		/// button, going to background, death, a new MAPINFO and dispose all set it, and nothing in
		/// this class clears it.
		/// </summary>
		bool _stopUpdate = false;

		public TabController tabs;

		public TradeRequestManager requests;

		public bool abilityTouched = false;

		SquareNode nexusBlocker;

		/// <summary>
		/// Milliseconds between MovePackets; tillNextMove counts down from it.
		/// </summary>
		const int MOVE_DELAY = 200;

		Vector2 lastPlayerPos = Vector2.Zero;

		public int lastTime;
		/// <summary>
		/// Remaining screen-shake time in ms, set by handlePlayEffect and counted down in update.
		/// </summary>
		public int shakeTime;
		
		/// <summary>
		/// Offset in scene units of the 3×3 probe grid that canMoveTo checks around a position.
		/// </summary>
		const float Object_Spacing = 15f;
		
		int tillNextMove = MOVE_DELAY;

		/// <summary>
		/// Only stores info; every node, including map, is created in didMove, so those fields stay
		/// null until the scene is moved to.
		/// </summary>
		public GameScene(MapInfoPacket info, Vector2 size) : base(size)
		{
			this.info = info;
		}

		public void updateMapScale()
		{
			// Scene units are 40 per tile, so the screen height shows 10 + 4 × map_scale tiles.
			// Example: size.Y 800 and map_scale 0 give 20 / 10 = 2, so a tile is 80 px tall;
			// map_scale 1 gives 20 / 14 ≈ 1.43.
			map.scale = new Vector2((size.Y / 40f) / (10f + Settings.map_scale * 4));
		}
		
		/// <summary>
		/// The order of the steps matters. ability is built before nexus and potion because they
		/// copy its layer and alpha and are placed relative to it. nexusImg and potionImg must
		/// exist before updateButtons, which scales them.
		/// </summary>
		public override void didMove(Scene from)
		{
			// Reset for each new scene so sounds already recorded by an earlier scene do not carry
			// over.
			GameObject.addSoundPlayed = new ConcurrentList<int>();

			map = new Map(info.width, info.height, this);
			map.playerId = info.playerId;
			updateMapScale();
			
			addChild(map);
			
			MiniMap.CreateMap(this);
			
			// Both joysticks start at the bottom centre of the screen.
			Vector2 stickStart = new Vector2(size.X * 0.5f, size.Y);
			
			move = new JoyStick(stickStart);
			move.layer = 10;
			addChild(move);
			
			attack = new JoyStick(stickStart);
			attack.layer = 10;
			attack.position.X = size.X * 0.5f;
			addChild(attack);

			exp = new ProgressBar(size.X * 0.2f, new Color(245, 129, 42));
			// One bar height, used as top padding so all bars sit one bar-height below the top
			// edge.
			float vpad = exp.size.Y;
			exp.position = new Vector2(size.X * 0.2f, vpad);
			exp.layer = 9;
			addChild(exp);

			health = new ProgressBar(size.X * 0.2f, new Color(240, 75, 53));
			health.position = new Vector2(size.X * 0.5f, vpad);
			health.layer = 9;
			addChild(health);

			shield = new ProgressBar(size.X * 0.2f, new Color(187, 187, 190));
			shield.position = new Vector2(size.X * 0.5f, vpad + health.size.Y * 1.2f);
			shield.layer = 9;
			// The shield bar keeps a full fill; healthUpdated only changes its text and whether it
			// is hidden.
			shield.set(1);
			shield.hidden = true;
			addChild(shield);

			mana = new ProgressBar(size.X * 0.2f, new Color(0, 172, 229));
			mana.position = new Vector2(size.X * 0.8f, vpad);
			mana.layer = 9;
			addChild(mana);
			
			ability = new AbilityButton(this);

			addChild(ability);

			nexus = new SpriteNode(TextureLibrary.Button);
			nexus.anchorPoint = new Vector2(1, 1);
			nexus.layer = ability.layer;
			nexus.alpha = ability.ability.alpha;
			nexus.onTouchBegan = (n, t) => { nexus.color = Color.LightGray; nexusButtonTouched(); };
			nexus.onTouchEnd = (n, t, c) => { nexus.color = Color.White; };
			nexus.touchable = true;
		
			addChild(nexus);
			
			potion = new SpriteNode(TextureLibrary.Button);
			potion.anchorPoint = new Vector2(1, 1);
			potion.layer = ability.layer;
			potion.alpha = ability.ability.alpha;
			potion.onTouchBegan = (n, t) => { potion.color = Color.LightGray; potionButtonTouched(); };
			potion.onTouchEnd = (n, t, c) => { potion.color = Color.White; };
			potion.touchable = true;
			potion.hidden = true;
			addChild(potion);
		
			SlotType nxsType = SlotType.nexus;
			// In the Nexus the same button opens settings instead of leaving, so its icon uses the
			// settings slot type; nexusButtonTouched branches on the same map name.
			if (info.mapName == "Nexus")
			{
				nxsType = SlotType.settings;
			}
			
			nexusImg = new ItemNode(Item.Blank, nxsType);
			nexusImg.layer = 11;
			nexus.addChild(nexusImg);
			
			potionImg = new ItemNode(Item.Blank, SlotType.potion);
			potionImg.layer = 11;
			potion.addChild(potionImg);

			// The button size is a fraction of screen height: 0.15 plus ui_size divided by 5, so
			// it is 0.15 when ui_size is 0.
			updateButtons(0.15f + Settings.ui_size / 5);
			
			//new tabs
			tabs = new TabController(size);
			tabs.layer = 12;
			addChild(tabs);
			
			soundButton = new SpriteNode(Globals.muted ? TextureLibrary.soundOff : TextureLibrary.soundOn);
			soundButton.anchorPoint = new Vector2(0, 1f);
			// Scales the icon to 8% of the screen height; the chat and challenge buttons use the
			// same height.
			soundButton.scale = new Vector2((size.Y * 0.08f) / soundButton.texture.Height);
			soundButton.position = new Vector2(size.Y * 0.01f, size.Y - size.Y * 0.01f);
			soundButton.layer = ability.layer;
			soundButton.touchable = true;
			soundButton.onTouchBegan = (n, t) => { soundButton.color = Color.Gray; };
			soundButton.onTouchEnd = (n, t, c) =>
			{
				soundButton.color = Color.White;
				if (c)
				{
					soundButtonTouched();
				}	
			};
			addChild(soundButton);
			
			chatButton = new ChatButton(size.Y * 0.08f);
			// The chat button sits to the right of the sound button with a 2% gap, and the
			// challenge button sits to the right of the chat button.
			chatButton.position = new Vector2(soundButton.position.X + soundButton.size.X + size.Y * 0.02f, size.Y - size.Y * 0.01f);
			chatButton.anchorPoint = new Vector2(0, 1f);
			chatButton.layer = ability.layer;
			chatButton.touchable = true;
			addChild(chatButton);
			
			challengeButton = new SpriteNode(TextureLibrary.challengeButton);
			challengeButton.anchorPoint = new Vector2(0, 1);
			challengeButton.scale = new Vector2((size.Y * 0.08f) / soundButton.texture.Height);
			challengeButton.position = new Vector2(chatButton.position.X + chatButton.size.X + size.Y * 0.02f, size.Y - size.Y * 0.01f);
			challengeButton.layer = ability.layer;
			challengeButton.touchable = true;
			challengeButton.onTouchBegan = (n, t) => { challengeButton.color = Color.Gray; };
			challengeButton.onTouchEnd = (n, t, c) =>
			{
				challengeButton.color = Color.White;
				if (c)
				{
					challengeButtonTouched();
				}		
			};
			addChild(challengeButton);

			gold = new CurrencyLabel(size.Y * 0.08f, true);
			gold.position = new Vector2(size.X * 0.17f, challengeButton.position.Y - size.Y * 0.04f);
			gold.layer = 5;
			addChild(gold);
			glory = new CurrencyLabel(size.Y * 0.08f, false);
			glory.position = new Vector2(size.X * 0.32f, gold.position.Y);
			glory.layer = 5;
			addChild(glory);
			
			
			chat = new ChatManager();
			chat.position = new Vector2(size.X * 0.01f, size.Y * 0.91f);
			addChild(chat);

			quest = new QuestUI(size.Y * 0.06f, size.Y * 0.35f);
			quest.layer = 5;
			quest.position = size * 0.5f;
			addChild(quest);

			requests = new TradeRequestManager(size.X * 0.25f);
			requests.position.Y = size.Y * 0.09f;
			requests.layer = 11;
			addChild(requests);

			//intro fade
			var mapName = new LabelNode();
			mapName.textSize = size.Y * 0.12f;
			mapName.text = info.mapName;
			mapName.bold = true;
			mapName.outlined = true;
			mapName.position = new Vector2(size.X / 2, size.Y * 0.25f);
			mapName.layer = 1000;
			addChild(mapName);

			var blackScene = new SquareNode(size);
			blackScene.position = size * 0.5f;
			blackScene.layer = 999;
			blackScene.color = Color.Black;
			addChild(blackScene);

			mapName.run(GAction.sequence(new GAction[]{
				GAction.wait(2),
				GAction.fadeOut(1, StepType.easeOutSin),
				GAction.removeFromParent(true)
			}));
			
			blackScene.run(GAction.sequence(new GAction[]{
				GAction.wait(1),
				GAction.fadeOut(1, StepType.easeOutSin),
				GAction.removeFromParent(true)
			}));
			//end fade
			
			PacketHandler.AddHandler(PacketType.TICK, handleTick);
			// Each registration has a matching RemoveHandler in dispose with the same method;
			// adding a packet type here needs both lines.
			PacketHandler.AddHandler(PacketType.UPDATE, handleUpdate);
			PacketHandler.AddHandler(PacketType.MESSAGE, handleMessage);
			PacketHandler.AddHandler(PacketType.MAPINFO, handleMapInfo);
			PacketHandler.AddHandler(PacketType.PLAYEFFECT, handlePlayEffect);
			PacketHandler.AddHandler(PacketType.GOTO, handleGoto);
			PacketHandler.AddHandler(PacketType.QUEST, handleQuest);
			PacketHandler.AddHandler(PacketType.TRADEREQ, handleTradeRequest);
			PacketHandler.AddHandler(PacketType.TRADESTART, handleTradeStart);
			PacketHandler.AddHandler(PacketType.DEATH, handleDeath);
			PacketHandler.AddHandler(PacketType.DAILYGOLD, handleDailyGold);
			PacketHandler.AddHandler(PacketType.AD, handleAd);
			PacketHandler.AddHandler(PacketType.INVITEGUILD, handleGuildInvite);
			PacketHandler.AddHandler(PacketType.CHALLENGEUPDATED, handleChallengeCompleted);
			PacketHandler.AddHandler(PacketType.RECONNECT, handleReconnect);
			PacketHandler.AddHandler(PacketType.AOE, handleAOE);
			PacketHandler.AddHandler(PacketType.HEALTHUPDATE, handleHealth);

			// Sent only after every handler above is registered.
			Client.shared.Send(new StartUpdatePacket());
			
			// These three listeners are removed again in dispose.
			Linker.listen("application_resignactive", applicationResignedActive);
			Linker.listen("application_becameactive", applicationBecameActive);
			
			Linker.listen("chat_result", chatSent);
		}

		/// <summary>
		/// Receives the text typed in chat. For a private message with at least a target and some
		/// words, e.g. "/pm abc hi" split into ["/pm","abc","hi"], shortcut 0 becomes "/pm abc "
		/// for quick replies; "/pm abc" alone leaves it unchanged. The full text is always sent as
		/// a ChatPacket.
		/// </summary>
		private bool chatSent(object state)
		{
			var text = (string)state;
			MainGame.Log("Chat Sent: " + text);
				
			if (text.StartsWith("/pm "))
			{
				var split = text.Split(' ');
				if (split.Length > 2)
				{
					ChatButton.shortcuts[0] = "/pm " + split[1] + " ";	
				}
			}
			
			var packet = new ChatPacket();
			packet.text = text;
			Client.shared.Send(packet);
			return false;
		}
		
		void chatButtonTouchedDown() { }
		void chatButtonTouchedUp(bool c) { }

		void soundButtonTouched()
		{
			// Flips the global mute flag and swaps the icon to match.
			Globals.muted = !Globals.muted;
			soundButton.texture = Globals.muted ? TextureLibrary.soundOff : TextureLibrary.soundOn;
		}
		
		bool applicationResignedActive(object state)
		{
			// When the app goes to background outside the Nexus with nexus_notif on, it sends the
			// same portal request as the nexus button and freezes updates.
			if (info.mapName != "Nexus" && Settings.nexus_notif)
			{
				MainGame.Log("Application Did Resign Active");
			
				_stopUpdate = true;
				var packet = new UsePortalPacket();
				packet.portalId = -1;
			
				Client.shared.Send(packet);	
			}
			
			return false;
		}

		bool applicationBecameActive(object state)
		{
			// If a purchase was recorded in stored settings, asks the platform layer to verify it
			// on resume.
			if (GameSettings.getBool("did_purchase", false))
			{
				Linker.post("verify_purchase", true);
			}
			
			return false;
		}

		/// <summary>
		/// Ignored while another transition runs or when a tooltip with the same id is already
		/// open. An open tooltip plays its exit first, is disposed, and only then is the new one
		/// added. _moving clears only after the new tooltip's enter animation finishes.
		/// </summary>
		public void showTooltip(ToolTip toolTip, float layer = 12)
		{
			if (_moving) return;
			if (this.toolTip != null && this.toolTip.id == toolTip.id)
			{
				return;
			}

			_moving = true;
			if (this.toolTip != null) //close old toolTip before opening new one
			{
				this.toolTip.onExit(() => {
					this.toolTip.dispose();
					this.toolTip = toolTip;
					this.toolTip.layer = layer;
					addChild(this.toolTip);
					this.toolTip.onEnter(() => {
						_moving = false;
					});
				});
				return;
			}
			this.toolTip = toolTip;
			this.toolTip.layer = layer;
			addChild(this.toolTip);
			this.toolTip.onEnter(() => {
				_moving = false;
			});
		}

		public void closeTooltip()
		{
			if (_moving) return;
			_moving = true;
			// With no tooltip open, _moving is cleared right away; otherwise it is cleared after
			// the exit animation disposes the tooltip.
			if (toolTip != null)
			{
				toolTip.onExit(() => {
					toolTip.dispose();
					toolTip = null;
					_moving = false;
				});
				return;
			}
			_moving = false;
			return;
		}

		public void addLootBoost(int time)
		{
			// Only one loot boost display exists; a new boost disposes the old one and starts a
			// fresh display with the given time.
			if (lootBoost != null)
			{
				lootBoost.dispose();
			}

			lootBoost = new LootBoostUI(size.Y * 0.07f, time);
			lootBoost.position = new Vector2(size.X * 0.05f, size.Y * 0.14f);
			lootBoost.layer = 5;
			addChild(lootBoost);
		}

		public void updateButtons(float s)
		{
			// rad is the ability button size in pixels. Example: s 0.15 and size.Y 800 give rad
			// 120, so the nexus button is 60 px tall and sits 132 px above the ability button, and
			// the potion button sits 132 px to its left.
			var rad = size.Y * s;
			ability.setSize(rad);
			nexus.scale = new Vector2((rad/2) / nexus.texture.Height);
			nexus.position = new Vector2(ability.position.X, ability.position.Y - rad * 1.1f);
			potion.scale = new Vector2((rad/2) / potion.texture.Height);
			potion.position = new Vector2(ability.position.X - rad * 1.1f, ability.position.Y);

			// The icons are children of the button, so they are sized in its unscaled texture
			// space: 80% of the button texture height. With anchor (1,1), (-width/2, -height/2) is
			// the button centre.
			nexusImg.scale = new Vector2((nexus.texture.Height * 0.8f / nexusImg.src.Height));
			nexusImg.position = new Vector2(-nexus.texture.Width / 2, -nexus.texture.Height/2);
			
			potionImg.scale = new Vector2((potion.texture.Height * 0.8f / potionImg.src.Height));
			potionImg.position = new Vector2(-potion.texture.Width / 2, -potion.texture.Height/2);
		}
		
		public void nexusButtonTouched()
		{
			// In the Nexus this opens the settings menu; anywhere else it sends the portal request
			// with id -1 and covers the screen.
			if (info.mapName == "Nexus")
			{
				var settings = new SettingsMenu(size);
				settings.layer = 40;
				addChild(settings);
				return;
			}
			
			var packet = new UsePortalPacket();
			packet.portalId = -1;
			
			Client.shared.Send(packet);
			 
			_stopUpdate = true;
			
			// The blocker is 1.2× the screen so no edge shows, and uses a huge layer so it draws
			// above everything. It fades in over 0.3 s; handleDeath fades it out if the player
			// dies before the scene changes.
			nexusBlocker = new SquareNode(size * 1.2f);
			nexusBlocker.position = size / 2f;
			nexusBlocker.layer = 1000000000;
			nexusBlocker.color = Color.Black;
			addChild(nexusBlocker);
			nexusBlocker.alpha = 0;
			nexusBlocker.run(GAction.fadeIn(0.3f));
		}
		
		public void challengeButtonTouched()
		{
			var challenge = new ChallengesMenu(this, map.player);
			challenge.position = size / 2f;
			challenge.layer = 40;
			addChild(challenge);
		}
		
		public void abilityButtonTouched(Vector2 scenePos, bool aimed)
		{
			// Does nothing until the map and the player exist.
			if (map != null && map.player != null)
			map.player.useAbility(scenePos, aimed);
		}
		
		public void potionButtonTouched()
		{
			// Uses only the first inventory entry whose item restores HP. The packet slot id is
			// the inventory index plus 4, so index 2 sends slot 6.
			if (map.player != null)
			{
				for (uint i = 0; i < map.player.inventory.Length; i++)
				{
					if (map.player.inventory[i].Struct.RestoreHP > 0)
					{
						byte slotId = (byte)(i + 4);
					
						var use = new UseItemPacket();
						use.position = Vector2.Zero;
						use.slotId = slotId;
						Client.shared.Send(use);
						break;
					}
				}	
			}
		}
		
		public override void dispose()
		{
			// After the base cleanup, the update loop is frozen, references are dropped, the
			// global slot-in-use flag is cleared, and every listener and handler registered in
			// didMove is removed.
			base.dispose();
			_stopUpdate = true;
			info = null;
			current_slots = null;
			interactiveButton = null;
			interactiveTitle = null;
			Slot.SlotInUse = false;
			
			Linker.removeListener("application_resignactive", applicationResignedActive);
			Linker.removeListener("application_becameactive", applicationBecameActive);
			Linker.removeListener("chat_result", chatSent);
			
			PacketHandler.RemoveHandler(PacketType.TICK, handleTick);
			PacketHandler.RemoveHandler(PacketType.UPDATE, handleUpdate);
			PacketHandler.RemoveHandler(PacketType.MESSAGE, handleMessage);
			PacketHandler.RemoveHandler(PacketType.MAPINFO, handleMapInfo);
			PacketHandler.RemoveHandler(PacketType.PLAYEFFECT, handlePlayEffect);
			PacketHandler.RemoveHandler(PacketType.GOTO, handleGoto);
			PacketHandler.RemoveHandler(PacketType.QUEST, handleQuest);
			PacketHandler.RemoveHandler(PacketType.TRADEREQ, handleTradeRequest);
			PacketHandler.RemoveHandler(PacketType.TRADESTART, handleTradeStart);
			PacketHandler.RemoveHandler(PacketType.DEATH, handleDeath);
			PacketHandler.RemoveHandler(PacketType.DAILYGOLD, handleDailyGold);
			PacketHandler.RemoveHandler(PacketType.AD, handleAd);
			PacketHandler.RemoveHandler(PacketType.INVITEGUILD, handleGuildInvite);
			PacketHandler.RemoveHandler(PacketType.CHALLENGEUPDATED, handleChallengeCompleted);
			PacketHandler.RemoveHandler(PacketType.RECONNECT, handleReconnect);
			PacketHandler.RemoveHandler(PacketType.AOE, handleAOE);
			PacketHandler.RemoveHandler(PacketType.HEALTHUPDATE, handleHealth);
		}
		
		public void addSlots(Slot[] slots)
		{
			current_slots.Add(slots);
		}
		
		/// <summary>
		/// The point is in scene coordinates and is converted into each slot's parent space before
		/// testing. The first matching slot in insertion order wins, and null means no slot is
		/// under the point.
		/// </summary>
		public Slot slotAt(Vector2 point)
		{
			for (int i = 0; i < current_slots.Count; i ++)
			{
				if (current_slots[i].contains(current_slots[i].parent.fromScene(point)))
				{
					return current_slots[i];
				}
			}
			
			return null;
		}
		
		public void removeSlots(Slot[] slots)
		{
			for (int i = 0; i < slots.Length; i ++)
			{
				current_slots.Remove(slots[i]);
			}
		}
		
		/// <summary>
		/// Last per-frame displacement of the player, kept between frames so ice tiles carry
		/// momentum.
		/// </summary>
		public Vector2 slideVector = Vector2.Zero;
		/// <summary>
		/// Filled by handleUpdate and drained in update(), which stamps each ack with the frame
		/// time just before sending.
		/// </summary>
		public ConcurrentList<UpdateAckPacket> updateAcks = new ConcurrentList<UpdateAckPacket>();
		
		public override void update(GameTime time)
		{
			base.update(time);
			
			// Recorded before the stop check, so lastTime keeps advancing even while the scene is
			// frozen.
			lastTime = (int)time.TotalGameTime.TotalMilliseconds;

			if (_stopUpdate)
			{
				return;
			}

			if (map.player == null)
			{
				return;
			}

			// The tint is changed only while no touch holds the ability button: white when the
			// ability is usable, dark grey otherwise.
			if (ability.currentTouch == -1)
				ability.ability.color = map.player.canUseAbility ? Color.White : Color.DarkGray;

			if (Settings.PerformanceMode)
			{
				map.shadowLayer.hidden = true;
			}
			else
			{
				map.shadowLayer.hidden = !Settings.draw_shadows;
			}
			
			map.update(time);

			quest.update(map.player);
			
			chat.update(time);
			requests.Tick((float)time.ElapsedGameTime.TotalSeconds);

			// ArrayAndClear empties the queue, so each ack is sent once.
			if (updateAcks.Count > 0)
			{
				foreach (var ack in updateAcks.ArrayAndClear())
				{
					ack.Time = (int)time.TotalGameTime.TotalMilliseconds;
					Client.shared.Send(ack);	
				}
			}
			
			if (gotoPosition != null)
			{
				// The teleport is applied here rather than in handleGoto. The surrounding 30×22
				// tile window is reloaded around the new tile, whose coordinates are scene X/40
				// and negated scene Y/40: (400, -800) loads around tile (10, 20).
				map.player.setSpritePosition(gotoPosition.Value, false);
				map.tiles.loadFromData((int)(map.player.position.X / 40f), (int)(-map.player.position.Y / 40f), 30, 22);
			
				gotoPosition = null;
			}
			
			// Every MOVE_DELAY ms the position is sent in tile units. Because the position is only
			// divided by 40, Y keeps the scene's negative sign.
			tillNextMove -= time.ElapsedGameTime.Milliseconds;
			
			if (tillNextMove <= 0)
			{
				tillNextMove = MOVE_DELAY;
			
				var pos = map.player.position / 40;
			
				var packet = new MovePacket();
				packet.position = pos;
				packet.time = (int)time.TotalGameTime.TotalMilliseconds;
				Client.shared.Send(packet);
			}

			// While the closest object is a container, its loot panel is refreshed each frame.
			if (lastClosest != null && lastClosest is Container)
			{
				loot.update(lastClosest as Container);
			}
			
			// Off any tile, speed defaults to 1 and there is no sliding.
			float tileSpeed = 1;
			bool isSliding = false;
			if (map.player.currentTile != null)
			{
				tileSpeed = map.player.currentTile.speed;
				isSliding = map.player.currentTile.slides;
			}
			if (map.player.effects != null)
			{
				float elapsedSeconds = (float)time.ElapsedGameTime.TotalMilliseconds / 1000f;
				
				// Per-frame distance in scene units: Functions.Speed times frame seconds times 40
				// units per tile. Example: a result of 5 over a 16 ms frame gives 5 × 0.016 × 40 =
				// 3.2 units.
				float spd = Functions.Speed(map.player.spd + map.player.getStatIncrease(PlayerStat.Speed), map.player.effects.hasEffect(Effects.Slowed), map.player.effects.hasEffect(Effects.Paralyzed), tileSpeed) * elapsedSeconds * 40;
				if (move.active)
				{
					Vector2 m = getMoveVector();
					
					if (!isSliding)
					{
						// On normal ground the displacement is exactly direction × spd, and it is
						// remembered in slideVector.
						var vec = m * spd;
						slideVector = vec;
						movePlayer(vec, m);
					}
					else
					{
						// On ice, each frame adds a twentieth of spd along the input to the
						// carried velocity, and the total is capped at length spd. With spd 3.2
						// that adds 0.16 a frame, so a full-length input needs about 20 frames to
						// reach full speed.
						float iceSpeedScalar = (spd / 20);
						var iceVector = m * iceSpeedScalar;
						var cSpeed = slideVector + iceVector;
						var cSpeedLength = cSpeed.Length();
						if (cSpeedLength > spd)
						{
							cSpeed = cSpeed * (spd / cSpeedLength);
						}
						
						slideVector = cSpeed;
						movePlayer(cSpeed, m);
					}
				}
				else if ((slideVector.X != 0 || slideVector.Y != 0) && isSliding)
				{
					// With no input on ice, the velocity shrinks by spd/20 along its own direction
					// each frame. Once it is shorter than that step it snaps to zero; from length
					// 3.2 at spd 3.2 this takes 20 frames.
					float iceDecel = (spd / 20);
					var len = slideVector.Length();
					if (len > iceDecel)
					{
						slideVector += (slideVector * (iceDecel/len)) * -1;
						movePlayer(slideVector, getMoveVector());
					}
					else
					{
						slideVector = Vector2.Zero;
					}
				}
			}
			//attack
			if (attack.active && map.player.animation != null)
			{
				map.player.isAttacking = true;
				map.player.attack(attack.value.degrees, time);
				map.player.setDirection(attack.value.position);
			}
			else 
			{
				map.player.isAttacking = false;
			}
			//end-attack
			
			if (shakeTime > 0)
			{
				shakeTime -= time.ElapsedGameTime.Milliseconds;
				
				// The random offset is 0 to 10% of the screen height on each axis, and always
				// positive, added to the normal centring.
				float shakeFactor = size.Y * 0.1f;
				map.position = size * 0.5f - map.player.position * map.scale + new Vector2((float)MainGame.Rnd.NextDouble() * shakeFactor, (float)MainGame.Rnd.NextDouble() * shakeFactor);
			}
			else
			{
				// Places the map so the player's scaled position lands at the screen centre.
				map.position = size * 0.5f - map.player.position * map.scale;
			}
		}
		
		Vector2 getMoveVector()
		{
			// While confused, the stick angle is turned by a quarter turn (PI/2).
			if (map.player.effects.hasEffect(Effects.Confused))
			{
				return new Angle(move.value.radians + Angle.PI / 2).position;
			}
			
			return move.value.position;
		}
		
		/// <summary>
		/// m is the displacement and v the facing direction. X and Y are tested separately so a
		/// blocked axis is zeroed while the other still moves, letting the player slide along
		/// walls. Moves that change nothing at 0.001 precision are skipped, which also skips the
		/// tile reload and direction change.
		/// </summary>
		void movePlayer(Vector2 m, Vector2 v)
		{
			var nextPosition = map.player.position + m;
			lastPlayerPos = map.player.position;
			if (!equalsVec(nextPosition, lastPlayerPos))
			{
				if (map.checkCollision(new Vector2(nextPosition.X, lastPlayerPos.Y)) || !canMoveTo(new Vector2(nextPosition.X, lastPlayerPos.Y)))
				{
					nextPosition.X = lastPlayerPos.X;
				}

				if (map.checkCollision(new Vector2(lastPlayerPos.X, nextPosition.Y)) || !canMoveTo(new Vector2(lastPlayerPos.X, nextPosition.Y)))
				{
					nextPosition.Y = lastPlayerPos.Y;
				}

				map.player.SetPosition(nextPosition, true);
				map.tiles.loadFromData((int)(map.player.position.X / 40f), (int)(-map.player.position.Y / 40f), 30, 22);
				map.player.setDirection(v);
			}
		}

		bool canMoveTo(Vector2 position)
		{
			// Probes a 3×3 grid spaced Object_Spacing apart, centre included, so the footprint is
			// a 30×30 square; it returns false at the first blocked probe.
			if (map.checkCollision(new Vector2(position.X - Object_Spacing, position.Y + Object_Spacing))) return false;
			if (map.checkCollision(new Vector2(position.X, position.Y + Object_Spacing))) return false;
			if (map.checkCollision(new Vector2(position.X + Object_Spacing, position.Y + Object_Spacing))) return false;
			if (map.checkCollision(new Vector2(position.X - Object_Spacing, position.Y))) return false;
			if (map.checkCollision(position)) return false;
			if (map.checkCollision(new Vector2(position.X + Object_Spacing, position.Y))) return false;
			if (map.checkCollision(new Vector2(position.X - Object_Spacing, position.Y - Object_Spacing))) return false;
			if (map.checkCollision(new Vector2(position.X, position.Y - Object_Spacing))) return false;
			if (map.checkCollision(new Vector2(position.X + Object_Spacing, position.Y - Object_Spacing))) return false;
			return true;
		}

		bool equalsVec(Vector2 a, Vector2 b)
		{
			// Scales by 1000 and truncates toward zero, so differences below about 0.001 count as
			// equal; 0.0009 and -0.0009 both become 0.
			int aX = (int)(a.X * 1000);
			int aY = (int)(a.Y * 1000);
			int bX = (int)(b.X * 1000);
			int bY = (int)(b.Y * 1000);
			return aX == bX && aY == bY;
		}
		
		public void playerWasUpdated()
		{
			ability.updateItem(map.player.desc as CharacterStruct);
			healthUpdated();
			// Bar fills are fractions of the maximum. Mana divides by maxMana plus its stat bonus:
			// mana 50 with max 80 and bonus 20 gives 0.5.
			exp.set((float)map.player.exp / (float)map.player.maxExp);
			exp.setText(map.player.exp.ToString());
			mana.set((float)map.player.mana / (float)(map.player.maxMana + map.player.getStatIncrease(PlayerStat.Mana)));
			mana.setText(map.player.mana.ToString());
			
			gold.value = map.player.gold;
			glory.value = map.player.glory;
			
			// The potion button is shown only while some inventory item restores HP.
			for (uint i = 0; i < map.player.inventory.Length; i++)
			{
				if (map.player.inventory[i].Struct.RestoreHP > 0)
				{
					potion.hidden = false;
					return;
				}
			}
			
			potion.hidden = true;
		}

		/// <summary>
		/// Created once on the first showInteractive and reused; hideInteractive only detaches
		/// them.
		/// </summary>
		RoundedButton interactiveButton;
		LabelNode interactiveTitle;

		/// <summary>
		/// Object whose prompt or loot panel is currently shown.
		/// </summary>
		private GameObject lastClosest = null;

		public void closestInteractive(GameObject obj)
		{
			// Acts only when the closest object changes. The old prompt or loot panel is torn down
			// before the new one is shown, and null just clears it.
			if (obj != lastClosest)
			{
				if (lastClosest is InteractiveObject)
				{
					(lastClosest as InteractiveObject).onLeave(this);
					hideInteractive();
				}
				else if (lastClosest is Container)
				{
					hideContainer();
				}

				if (obj != null)
				{
					if (obj is InteractiveObject)
					{
						(obj as InteractiveObject).onShow();
						showInteractive(obj as InteractiveObject);
					}
					else if (obj is Container)
					{
						showContainer(obj as Container);
					}	
				}

				lastClosest = obj;
			}
		}

		public LootUI loot;

		public void showInteractive(InteractiveObject obj)
		{
			if (interactiveButton == null)
			{
				interactiveButton = new RoundedButton(size.Y * 0.12f);
				interactiveButton.position = new Vector2(size.X * 0.5f, size.Y * 0.75f);
				interactiveButton.touchable = true;
				interactiveButton.layer = 11;

				interactiveTitle = new LabelNode();
				interactiveTitle.bold = true;
				interactiveTitle.outlined = true;
				interactiveTitle.textSize = size.Y * 0.12f;
				interactiveTitle.position = new Vector2(size.X * 0.5f, size.Y * 0.25f);
				interactiveTitle.layer = 11;
			}
			
			// The button icon follows the object's currency; other values leave the previous icon
			// in place.
			switch (obj.image)
			{
				case ButtonCurrency.None:
					interactiveButton.setImage(null);
					break;
				case ButtonCurrency.Gold:
					interactiveButton.setImage(TextureLibrary.gold);
					break;
				case ButtonCurrency.Glory:
					interactiveButton.setImage(TextureLibrary.glory);
					break;
			}
			
			interactiveButton.title = obj.button;
			interactiveTitle.text = obj.title;

			// Re-added on each call because hideInteractive removes both from the scene.
			addChild(interactiveButton);
			addChild(interactiveTitle);

			// Replaced on every call so the button activates only the object shown now.
			interactiveButton.onTouchEnd = (n, t, c) => {
				if (c)
				{
					obj.Activate();
				}
			};
		}

		public void hideInteractive()
		{
			interactiveTitle.removeFromParent();
			interactiveButton.removeFromParent();
		}

		public void showContainer(Container obj)
		{
			// The loot panel is created once and stays a child; show and hide toggle what it
			// displays.
			if (loot == null)
			{
				loot = new LootUI(size.Y * 0.5f);
				loot.position = new Vector2(size.X * 0.5f, size.Y * 0.3f);
				loot.layer = 12;
				addChild(loot);
			}

			loot.show(obj);
		}

		public void hideContainer()
		{
			loot.hide();
		}

		public void closeAllMenus()
		{
			// Closes any open tab, the tooltip, a running trade and chat, and drops every pending
			// request.
			tabs.closeTab(null);
			closeTooltip();
			if (tradeMenu != null)
			{
				tradeMenu.cancel(true);
			}
			Linker.post("chat_hide", null);
			requests.RemoveAllRequests();
		}
		
		/// <summary>
		/// Set on death; it makes handleUpdate and handleTick ignore packets and makes
		/// healthUpdated show zero.
		/// </summary>
		bool dead = false;

		public bool handleDeath(Packet packet)
		{
			// Freezes updates and zeroes the HUD before the death menu opens. The menu uses the
			// skin when set, or else the base description.
			_stopUpdate = true;
			var death = (DeathPacket)packet;
			
			dead = true;
			healthUpdated();
			
			var menu = new DeathMenu(death, size, map.player.skin ?? map.player.desc, map.player);
			
			menu.layer = 30;
			addChild(menu);
			
			if (nexusBlocker != null)
			{
				// A nexus fade still running is stopped and faded out over 0.2 s so it does not
				// cover the death menu.
				nexusBlocker.removeAllActions();
				nexusBlocker.run(GAction.sequence(new GAction[]{
					GAction.fadeOut(0.2f),
					GAction.removeFromParent(true)}));
			}
			
			return false;
		}
		
		public TradeMenu tradeMenu;
		
		public bool handleTradeStart(Packet packet)
		{
			var pkt = (TradeStartPacket)packet;
			tradeMenu = new TradeMenu(pkt, map.player, size);
			tradeMenu.layer = 16;
			addChild(tradeMenu);
			// Raises the chat button above the trade menu so chat stays usable while trading.
			chatButton.layer = tradeMenu.layer + 1;
			return false;
		}
		
		public bool handleTradeRequest(Packet packet)
		{
			var pkt = (TradeRequestPacket)packet;
			// Only requests from known characters are listed. They are dropped when the sender is
			// muted, or when request display is off outside the Nexus; in the Nexus they always
			// show.
			if (map.objects.ContainsKey(pkt.objId))
			{
				GameObject obj = map.objects[pkt.objId];
				if (obj is Character)
				{
					var name = (obj as Character).name;
					if ((!Settings.draw_trade_request && info.mapName != "Nexus") || MyLinq.Contains(Globals.mutedPlayers, name))
					{
						return false;
					}
					
					requests.AddTrade(name, pkt.objId);
				}
			}
			return false;
		}

		/// <summary>
		/// Set by handleGoto and applied, then cleared, on the next update.
		/// </summary>
		private Vector2? gotoPosition = null;


		/// <summary>
		/// Static, so it is shared by every GameScene: once one AdMenu has been shown, later scenes
		/// show none while it stays true.
		/// </summary>
		public static bool shownAd = false;

		public bool handleUpdate(Packet packet)
		{
			if (dead)
			{
				return false; //ignore updates when dead
			}
			
			var pkt = (UpdatePacket)packet;
			
			// Queued first, before any processing, but only while alive; update() sends it with
			// the frame time.
			updateAcks.Add(new UpdateAckPacket { UpdateId = pkt.updateId });
			
			map.processProjectiles(pkt.projectiles);
			
			for (int i = 0; i < pkt.removed.Length; i++)
			{
				// Each removed object is also dropped from the quest tracker before leaving the
				// map.
				quest.remove(pkt.removed[i]);
				map.removeObject(pkt.removed[i]);
			}
			
			for (int i = 0; i < pkt.chats.Length; i++)
			{
				// Player chats from muted names are skipped; system chats are never filtered.
				if (MyLinq.Contains(Globals.mutedPlayers, pkt.chats[i].owner) && pkt.chats[i].player)
				{
					continue;
				}

				var chat = pkt.chats[i];
				if (chat.player)
				{
					// An open trade menu also gets chats from this player and from the trade
					// partner.
					if (tradeMenu != null) {
						if (chat.owner == map.player.name || chat.owner == tradeMenu.otherPlayer) {
							tradeMenu.processChat(chat.owner, chat.text);
						}
					}
					bool fromPlayer = false;
					// Routing order: own chat, then nearby characters in lastChars (bubble plus
					// log), then far characters (log only), then a log line with level -1. A
					// nearby speaker gets a bubble even when world chat is off.
					if (map.player != null && map.player.name == chat.owner) {
						map.player.chatBubble(chat.text);
						if (Settings.draw_world_chat)
						{
							this.chat.addChat(chat, map.player.challengeLevel);
						}
						fromPlayer = true;
					} else {
						foreach (Character c in map.lastChars) {
							if (c.name == chat.owner) {
								c.chatBubble(chat.text);
								if (Settings.draw_world_chat)
								{
									this.chat.addChat(chat, c.challengeLevel);
								}
								fromPlayer = true;
								break;
							}
						}
						if (!fromPlayer && Settings.draw_world_chat) {
							foreach (Character c in map.farCharacters.Values.ToArray()) {
								if (c.name == chat.owner) {
									this.chat.addChat(chat, c.challengeLevel);
									fromPlayer = true;
									break;
								}
							}
						}
						// Owners starting with "/" are logged even with world chat off.
						if ((!fromPlayer && Settings.draw_world_chat) || chat.owner.StartsWith("/"))
						{
							this.chat.addChat(chat, -1);
						}
					}
				} else {
					this.chat.addChat(chat, -1);
				}
			}
			
			return false;
		}

		public bool receivedFirstHp = false;
		
		public bool handleTick(Packet packet)
		{
			if (dead)
			{
				return false;
			}
			
			var pkt = (TickPacket)packet;
			
			// Counts ticks, then applies each stats entry before the tile changes.
			map.tickCount++;
			
			for (int i = 0; i < pkt.stats.Length; i++)
			{
				map.processStats(pkt.stats[i]);
			}
			
			map.processTiles(pkt.tiles);
			
			return false;
		}

		public bool handleMapInfo(Packet packet)
		{
			var pkt = (MapInfoPacket)packet;
			
			// The scene freezes and a fresh GameScene of the same size is built from the new map
			// info.
			_stopUpdate = true;
			MainGame.FadeTo(new GameScene(pkt, size));
			
			return false;
		}
		
		public bool handleMessage(Packet packet)
		{
			var pkt = (MessagePacket)packet;
			if (map.objects.ContainsKey(pkt.ObjId))
			{
				GameObject obj = map.objects[pkt.ObjId];
				if (obj is Entity)
				{
					(obj as Entity).message(pkt.Message, (uint)pkt.Color);
				}
			}
			return false;
		}
		
		public bool handlePlayEffect(Packet packet)
		{
			var pkt = (PlayEffectPacket)packet;
			
			// An effect value of 2 is taken as screen shake, with area in seconds; every other
			// value goes to the map as a GameEffect.
			if (pkt.effect == 2)
			{
				shakeTime = (int)(pkt.area * 1000);
			}
			else
			{
				map.addEffect((GameEffect)pkt.effect, pkt.area, pkt.objId, pkt.value);
			}
		
			return false;
		}
		
		public bool handleGoto(Packet packet)
		{
			var pkt = (GotoPacket)packet;
			// Tile coordinates become scene units, ×40 with Y negated: (10, 20) becomes (400,
			// -800). The move happens on the next update, but the GotoRPacket ack is sent at once.
			var scenePosition = new Vector2((pkt.position.X * 40f), -(pkt.position.Y * 40f));
			
			gotoPosition = scenePosition;
			
			var ack = new GotoRPacket();
			Client.shared.Send(ack);
			
			return false;
		}
		
		public bool handleQuest(Packet packet)
		{
			var quest = (QuestPacket)packet;
			// Unknown object ids are ignored.
			if (map.objects.ContainsKey(quest.objId))
			{
				GameObject o = map.objects[quest.objId];
				this.quest.set(o);
			}
			return false;
		}

		public bool handleDailyGold(Packet packet)
		{
			var pkt = new DailyGoldUI((DailyGoldPacket)packet, size.Y * 0.07f);
			// Placed on the currency row, to the right of the glory label.
			pkt.position = new Vector2(glory.position.X + size.X * 0.18f, gold.position.Y);
			pkt.layer = 11;
			addChild(pkt);
			return false;
		}

		public bool handleAd(Packet packet)
		{
			if (shownAd)
				return false;
				
			shownAd = true;

			var pkt = new AdMenu((AdPacket)packet, size);
			pkt.position = size / 2;
			pkt.layer = 30;
			addChild(pkt);
			return false;
		}

		public bool handleGuildInvite(Packet packet)
		{
			var pkt = (GuildInvitePacket)packet;

			Character askName = null;
			// The last character in lastChars whose name matches pkt.counter is used; invites from
			// characters not nearby are ignored.
			foreach (var c in map.lastChars)
			{
				if (c.name == pkt.counter)
				{
					askName = c;
				}
			}
			
			if (askName != null)
			{
				// Uses the same muting and request-display rules as trade requests.
				if ((!Settings.draw_trade_request && info.mapName != "Nexus") || MyLinq.Contains(Globals.mutedPlayers, askName.name))
				{
					return false;
				}

				requests.AddGuild(askName.guildName, pkt.counter);
			}

			return false;
		}

		public bool handleChallengeCompleted(Packet packet)
		{
			var pkt = (ChallengeUpdatedPacket)packet;

			// Only a new tier above 0 shows the completion display.
			if (pkt.NewTier > 0)
			{
				var complete = new ChallengeCompletedDisplay(size.Y * 0.4f, this, pkt.Challenge, pkt.NewTier);
				complete.layer = 12;
				addChild(complete);
			}

			return false;
		}

		public bool handleAOE(Packet packet)
		{
			var pkt = (AOEPacket)packet;
			map.aoe(pkt.projId, pkt.objId, (float)pkt.radius, pkt.damage, pkt.target, pkt.color, pkt.self);
			return false;
		}

		public bool handleHealth(Packet packet)
		{
			var pkt = (HealthUpdatePacket)packet;
			playerHealth = pkt.Health;
			playerShield = pkt.Shield;
			healthUpdated();
			return false;
		}

		public void healthUpdated()
		{
			// Does nothing until the player exists. The fill divides by max health plus its stat
			// bonus: 150 against 100 + 50 gives 1.0.
			if (map.player == null) return;
			
			if (dead)
			{
				playerHealth = 0;
				playerShield = 0;
			}
			health.set((float)playerHealth / (float)(map.player.maxHealth + map.player.getStatIncrease(PlayerStat.Health)));
			health.setText(playerHealth.ToString());
			if (playerShield > 0)
			{
				shield.hidden = false;
				shield.setText(playerShield.ToString());
			}
			else
			{
				shield.hidden = true;
			}
		}

		public bool handleReconnect(Packet packet)
		{
			var pkt = (ReconnectPacket)packet;
			MainGame.Log($"Reconnect Received - IP: {pkt.ip}, Port: {pkt.port}");

			// Drops the current connection, reinitialises the client and connects to the server
			// address from the packet. One failed attempt is retried once; a second failure ends
			// with disconnect(true).
			Client.shared.disconnect(false);
			Client.shared.Initialize();
			Client.shared.connect(pkt.ip, pkt.port, (success) => {
				if (success)
				{
					didReconnect();
				}
				else
				{
					Client.shared.connect(pkt.ip, pkt.port, (success2) => {
						if (success2)
						{
							didReconnect();
						}
						else
						{
							Client.shared.disconnect(true);
						}
					});
				}
			});
			return false;
		}

		/// <summary>
		/// Counts HELLORESP and CHARINFO arrivals after a reconnect. Either kind counts, so any two
		/// arrivals send the load request when the count reaches exactly 2.
		/// </summary>
		private int helloRespCount = 0;

		/// <summary>
		/// Registers both counting handlers before sending the hello, which carries uuid, auth,
		/// "version-build", data version "0" and the platform name.
		/// </summary>
		private void didReconnect()
		{
			PacketHandler.AddHandler(PacketType.HELLORESP, (Packet packet) => {
				this.helloRespCount ++;

				if (helloRespCount == 2)
				{
					load();
				}
				return true;
			});

			PacketHandler.AddHandler(PacketType.CHARINFO, (Packet packet) => {
				this.helloRespCount ++;

				if (helloRespCount == 2)
				{
					load();
				}
				return true;
			});

			var hello = new HelloPacket();
			hello.uuid = Settings.uuid;
			hello.auth = Settings.auth;
			hello.version = MainGame.version + "-" + MainGame.build;
			hello.dataVersion = "0";
			hello.platform = Linker.IOS ? "ios" : "android";
			Client.shared.Send(hello);
		}

		private void load()
		{
			// Asks the server to load the character stored in Globals.loadedChar.
			var load = new LoadPacket();
			load.charId = Globals.loadedChar;
			Client.shared.Send(load);
		}
	}
}
