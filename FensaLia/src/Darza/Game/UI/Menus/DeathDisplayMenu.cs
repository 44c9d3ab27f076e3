/*
 * Builds a card that sums up a dead character: portrait, name, eight stat values, what killed it,
 * and the equipped items. The constructor does all the work in one pass. It adds labels and
 * sprites to a GameObjectLayer whose children are anchored to the parent's top-left corner
 * (ParentAnchor (0, 1)), so every Y position is a negative offset downward. The killer id is
 * looked up among objects first and tiles second, and a tile killer gets a sprite cut from the
 * tile sheet. The card rescales itself to a fixed share of scene height when added to a scene and
 * again on every resize.
 */
using System;
using JalbeVia.Data;
using JalbeVia.Data.Entities;
using JalbeVia.Data.Items;
using JalbeVia.Data.Map;
using JalbeVia.Structures;
using FensaLia.Darza.Game.Objects;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI.Menus
{
	public class DeathDisplayMenu : SpriteNode
	{
		/// <summary>
		/// StatNames, Stats and the constructor's stats argument are parallel: index i of each
		/// describes the same row, and the loop reads eight entries from all three.
		/// </summary>
		private static readonly string[] StatNames = { "HP", "MP", "ATT", "ARM", "DEX", "SPD", "VIT", "WIS" };
		private static readonly PlayerStat[] Stats = { PlayerStat.HealthPotions, PlayerStat.ManaPotions, PlayerStat.Attack, PlayerStat.Armor, PlayerStat.Dexterity, PlayerStat.Speed, PlayerStat.Vitality, PlayerStat.Wisdom };

		public DeathDisplayMenu (Vector2 screenSize, string name, int objId, short charType, short skin, short mask1, short mask2, short killer, Item[] equips, short[] stats) : base (TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Death_Info)
		{
			SortFunction = SortFunction.AddOrder;

			GameObjectLayer layer = new GameObjectLayer ();
			layer.ParentAnchor = new Vector2 (0f, 1f);
			AddChild (layer);

			// With a skin above zero, the skin id is looked up among items and player stays null
			// if it is absent, which leaves out the portrait. Otherwise the class's own data is
			// used.
			GameObjectData player = null;
			// The cast throws if charType is not a key in the objects table or its data is not
			// CharacterData.
			CharacterData data = (CharacterData)DataManager.Data.Objects [charType];
			if (skin > 0) {
				if (DataManager.Data.Items.ContainsKey (skin)) {
					player = DataManager.Data.Items [skin];
				}
			} else {
				player = data;
			}

			LabelNode playerNameLbl = new LabelNode ();
			playerNameLbl.Font = GameFont.Jaunt;
			playerNameLbl.ScaleTo (20f);
			playerNameLbl.ParentAnchor = new Vector2 (0f, 1f);
			playerNameLbl.Origin = new Vector2 (0.5f, 0f);
			playerNameLbl.Alignment = Alignment.Center;
			playerNameLbl.Text = name;
			playerNameLbl.Position = new Vector3 (108f, -76f, 0f);
			layer.AddChild (playerNameLbl);

			for (int i = 0; i < 8; i++) {
				PlayerStat stat = Stats [i];
				CharacterData objData = (CharacterData)DataManager.Data.Objects [charType];
				short value = stats [i];
				// A stat counts as maxed once it reaches the class maximum, e.g. max 75 with value
				// 75 gives yellow text.
				bool maxed = objData.Stats [stat].Max <= value;

				string statName = StatNames [i];

				LabelNode nameLbl = new LabelNode ();
				nameLbl.Font = GameFont.Jaunt;
				nameLbl.ScaleTo (17.3f);
				nameLbl.Alignment = Alignment.Left;
				nameLbl.ParentAnchor = new Vector2 (0f, 1f);
				nameLbl.Origin = new Vector2 (0, 0);
				nameLbl.Text = statName + ":";
				// Rows step down by the label's scaled height, and the +2 is a fixed offset, not
				// per-row spacing. With a height of 18, row 0 sits at -74 and row 1 at -92.
				nameLbl.Position = new Vector3 (180f, -72f - (nameLbl.ScaledSize.Y * i + 2f), 0f);
				layer.AddChild (nameLbl);

				LabelNode valueLbl = new LabelNode ();
				valueLbl.Font = GameFont.Jaunt;
				valueLbl.ScaleTo (17.3f);
				valueLbl.Alignment = Alignment.Left;
				valueLbl.ParentAnchor = new Vector2 (0f, 1f);
				valueLbl.Origin = new Vector2 (0, 0);
				valueLbl.Text = string.Format ("{0}", stats [i]);
				// Uses nameLbl's height so each value lines up with its own name label.
				valueLbl.Position = new Vector3 (240f, -72f - (nameLbl.ScaledSize.Y * i + 2f), 0f);
				if (maxed) {
					valueLbl.Color = GameFormats.ConvertColor (GameColor.InformativeYellow);
				}
				layer.AddChild (valueLbl);
			}

			if (player != null) {
				ItemObject obj = new ItemObject ();
				obj.AlphaOutline = true;
				obj.Origin = new Vector2 (0, 1f);
				obj.SetSprite (TextureManager.GetCharacterSprite (player.File, player.Index, 0), false);
				obj.Size = new Vector2 (104, 104);
				// Centres a 104-unit sprite on a 96-unit slot: (96 - 104) * 0.5 = -4, so the
				// sprite lands at x 56, y -88.
				obj.Position = new Vector3 (60 + (96 - obj.Size.X) * 0.5f, -92 - (96 - obj.Size.Y) * 0.5f, 0);
				obj.Mask1 = mask1;
				obj.Mask2 = mask2;
				layer.AddChild (obj);
			}

			GameObjectData objKiller = null;
			// Tiles are only checked when no object has this id. If neither table has it, the text
			// falls back to "Unknown" and no killer sprite is drawn.
			if (DataManager.Data.Objects.TryGetValue (killer, out GameObjectData tmpObjKiller)) {
				objKiller = tmpObjKiller;
			} else {
				if (DataManager.Data.Tiles.TryGetValue (killer, out TileData tmpTileKiller)) {
					objKiller = tmpTileKiller;
				}
			}

			string killerTxt = objKiller?.Id ?? "Unknown";

			LabelNode killedByLbl = new LabelNode ();
			killedByLbl.Font = GameFont.Jaunt;
			killedByLbl.ScaleTo (27f);
			killedByLbl.ParentAnchor = new Vector2 (0f, 1f);
			killedByLbl.Origin = new Vector2 (0.5f, 0f);
			killedByLbl.Text = "Killed by";
			killedByLbl.Position = new Vector3 (520f, -81f, 0f);
			layer.AddChild (killedByLbl);

			if (objKiller != null && !(objKiller is TileData)) {
				ItemObject obj = new ItemObject ();
				obj.AlphaOutline = true;
				obj.Origin = new Vector2 (0f, 1f);
				obj.ParentAnchor = new Vector2 (0f, 1f);
				Sprite killerSprite = TextureManager.GetSprite (objKiller.File, (int)objKiller.Index, false);
				obj.SetSprite (killerSprite, false);
				// Large sprites are drawn twice as wide (208 by 104).
				obj.Size = new Vector2 (104 * (killerSprite.Large ? 2 : 1), 104);
				obj.Position = new Vector3 (470f, -88f, 0f);
				obj.Origin.X = 0f;
				layer.AddChild (obj);
			} else {
				if (objKiller is TileData data_) {
					ItemObject obj = new ItemObject ();
					obj.AlphaOutline = true;
					obj.Origin = new Vector2 (0f, 1f);
					obj.ParentAnchor = new Vector2 (0f, 1f);
					Rectangle spriteRect = TextureManager.GetTile (data_.Index);
					// Widens the tile rectangle by one pixel on every side, e.g. an 8x8 tile at
					// (16, 16) becomes 10x10 at (15, 15).
					spriteRect.X -= 1;
					spriteRect.Y -= 1;
					spriteRect.Width += 2;
					spriteRect.Height += 2;
					Sprite sprite = new Sprite (spriteRect, TextureManager.Tiles, false);
					obj.SetSprite (sprite, false);
					obj.Size = new Vector2 (104 * (sprite.Large ? 2 : 1), 104);
					obj.Position = new Vector3 (470f, -88f, 0f);
					obj.Origin.X = 0f;
					layer.AddChild (obj);
				}
			}
			

			LabelNode killerLbl = new LabelNode ();
			killerLbl.Font = GameFont.Jaunt;
			killerLbl.ScaleTo (25f);
			killerLbl.ScaledParagraphWidth = 150f;
			killerLbl.Alignment = Alignment.Center;
			killerLbl.ParentAnchor = new Vector2 (0f, 1f);
			killerLbl.Origin = new Vector2 (0.5f, 0.5f);
			killerLbl.Text = killerTxt;
			killerLbl.Position = new Vector3 (525f, -232f, 0f);
			layer.AddChild (killerLbl);

			Vector2 itemSlot = new Vector2 (51, -203);
			// Equipment index i also selects data.SlotTypes[i] for empty slots, and slots step 59
			// units apart from x 51, so slot 2 sits at x 169.
			for (int i = 0; i < equips.Length; i++) {
				Item equipI = equips [i];
				if (equipI.IsBlank) {
					// An empty slot shows a grey slot-type icon, 38 units wide and inset 6 units
					// right and down, in place of a 50-unit item.
					SpriteNode blank = new SpriteNode (TextureManager.GetSlotTypeSprite (data.SlotTypes [i]));
					blank.SampleState = SampleStates.Point;
					blank.Origin = new Vector2 (0f, 1f);
					blank.ParentAnchor = new Vector2 (0f, 1f);
					blank.Position = new Vector3 (itemSlot.X + 59 * i + 6, itemSlot.Y - 6, 0f);
					blank.Size = new Vector2 (38);
					blank.Color = new Color (123, 123, 124);
					AddChild (blank);
					continue;
				}

				ItemData item = equipI.Data;
				ItemObject obj = new ItemObject ();
				obj.AlphaOutline = true;
				Sprite sprite = TextureManager.GetSprite (item.File, (int)item.Index, false);
				// A shiny item shows the current frame of the Attack state, taken from an
				// animation built on the item's second texture.
				if (equipI.Shiny) {
					Animation anim = new Animation (item.File, item.Textures [1], item, false);
					anim.SetState (AnimationState.Attack, false);
					sprite = anim.Current;
				}
				obj.SetSprite (sprite, false);
				obj.Size = new Vector2 (50);
				obj.Origin = new Vector2 (0f, 1f);
				obj.Position = new Vector3 (itemSlot.X + 59 * i, itemSlot.Y, 0);
				obj.Touchable = true;
				// equipI is declared inside the loop, so each hover handler shows the tooltip for
				// its own item.
				obj.OnMouseEntered = (Node n) => {
					World.Shared.ShowTooltip (equipI, false);
				};
				obj.OnMouseExited = (Node n) => {
					World.Shared.CloseTooltip ();
				};
				layer.AddChild (obj);
			}
		}

		protected override void OnAddToScene (Scene scene)
		{
			base.OnAddToScene (scene);

			// Scales right away from the scene's height; SceneResized repeats this when the size
			// changes.
			SetScale (scene.Size.Y);
		}

		public override void SceneResized (int width, int height)
		{
			base.SceneResized (width, height);

			SetScale (height);
		}

		/// <summary>
		/// The card's height is 32.5% of the given height, e.g. 720 gives 234.
		/// </summary>
		private void SetScale (float height)
		{
			ScaleAspectHeight (height * 0.325f);
		}
	}
}
