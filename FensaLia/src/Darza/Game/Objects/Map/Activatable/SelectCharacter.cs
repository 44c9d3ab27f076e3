/*
 * Represents a selectable character on the map. Incoming stats set its class, skin, hat, equipment
 * and eight stat values. Each late update counts how many of those stats have reached the class
 * maximum and shows the count as "(n/8)" in a label that follows the object. Activating it sends a
 * load packet for its character id and records that id as the client's current character.
 */
using JalbeVia;
using JalbeVia.Data;
using JalbeVia.Data.Entities;
using JalbeVia.Data.Items;
using JalbeVia.Structures;
using WelleMex.Packets;
using WelleMex.Packets.Game.Client;
using WelleMex.Packets.Stats;
using FensaLia.Darza.Game.ParticleSystems;
using FensaLia.Darza.Networking;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using System;

namespace FensaLia.Darza.Game.Objects.Map.Activatable
{
	public class SelectCharacter : ActivatableObject
	{
		public SelectCharacter(GameObjectData data) : base(data)
		{
			// C# runs field initializers before the base constructor, so _maxStats is already 8
			// here and the array gets one slot per entry in Stats.
			_stats = new short[_maxStats];
		}

		public short CharacterType;
		public long CharacterId;
		/// <summary>
		/// ProcessStat fills this at index stat type minus 10 for the four equipment stat types.
		/// </summary>
		public Item[] Items = new Item[4];
		public Animation HatAnimation;

		private short _maxHp, _maxMp, _attack, _armor, _dexterity, _speed, _vitality, _wisdom;
		// In the order ProcessStat fills _stats, so Stats[i] is the class maximum of _stats[i].
		private readonly static PlayerStat[] Stats =
		{
			PlayerStat.Hp,
			PlayerStat.Mp,
			PlayerStat.Attack,
			PlayerStat.Defence,
			PlayerStat.Dexterity,
			PlayerStat.Speed,
			PlayerStat.Vitality,
			PlayerStat.Wisdom,
		};
		/// <summary>
		/// Unset entries stay 0 until their stat arrives. LateUpdate compares each entry against
		/// the class maximum of the same index in Stats.
		/// </summary>
		private readonly short[] _stats;
		/// <summary>
		/// Ignores the position its parent passes down and anchors to the followed object instead,
		/// moved along Z by minus a tenth of its height. When BottomCrop is positive it is moved a
		/// further twice that crop.
		/// </summary>
		private class StatsLabel : LabelNode
		{
			private GameObject _follow;

			public StatsLabel(GameObject follow)
			{
				_follow = follow;
			}

			public override void SetPosition(Vector3 position, float rotation, float rotateSin, float rotateCos, Vector3 scale)
			{
				var p = _follow.Position;
				p += new Vector3(0f, 0f, -_follow.Size.Y * 0.1f);
				if (_follow.BottomCrop > 0f)
					p.Z -= _follow.BottomCrop * 2f;
				ExactPosition = position + RotateXYOrigin(p, rotateSin, rotateCos) * scale;
				_exactScale = scale * Scale;
			}
		}
		private StatsLabel _statsLabel;
		/// <summary>
		/// Acts as both the size of _stats and the denominator shown in the label.
		/// </summary>
		private int _maxStats = 8;

		public override void ProcessStat(Stat stat, bool first, int dt, int tick)
		{
			base.ProcessStat(stat, first, dt, tick);

			// The label is created on the first stat received and starts as "(0/8)". It lives in
			// the world's object text layer rather than under this object.
			if(_statsLabel == null)
			{
				_statsLabel = new StatsLabel(this);
				_statsLabel.Font = GameFont.Jaunt32;
				_statsLabel.ScaleAspectHeight(0.012f);
				_statsLabel.ParentAnchor = new Vector2(0.5f, 0.25f);
				_statsLabel.Origin = new Vector2(0.5f, 1.0f);
				_statsLabel.Text = this.GetStatsString(0);
				_statsLabel.ForceGameObjectDraw = true;
				_statsLabel.Alignment = Alignment.Center;
				_statsLabel.Position = new Vector3(FlashTime, 0f, 0f);
				World.ObjectTextLayer.AddChild(_statsLabel);
			}
			switch(stat.Type)
			{
				case StatsType.Hp:
					_maxHp = (short)stat.Value;
					this._stats[0] = this._maxHp;
					break;
				case StatsType.Mp:
					_maxMp = (short)stat.Value;
					this._stats[1] = this._maxMp;
					break;
				case StatsType.Attack:
					_attack = (short)stat.Value;
					this._stats[2] = this._attack;
					break;
				case StatsType.Defence:
					_armor = (short)stat.Value;
					this._stats[3] = this._armor;
					break;
				case StatsType.Dexterity:
					_dexterity = (short)stat.Value;
					this._stats[4] = this._dexterity;
					break;
				case StatsType.Speed:
					_speed = (short)stat.Value;
					this._stats[5] = this._speed;
					break;
				case StatsType.Vitality:
					_vitality = (short)stat.Value;
					this._stats[6] = this._vitality;
					break;
				case StatsType.Wisdom:
					_wisdom = (short)stat.Value;
					this._stats[7] = this._wisdom;
					break;
				case StatsType.Equipment1:
				case StatsType.Equipment2:
				case StatsType.Equipment3:
				case StatsType.Equipment4:
					var item = (Item)stat.Value;
					// For example, a stat type whose integer value is 12 writes Items[2].
					Items[(int)stat.Type - 10] = item;
					break;
				case StatsType.Player:
					CharacterId = (long)stat.Value;
					break;
				// Replaces the idle animation with a single sprite. A PlayerType stat processed
				// later overwrites it, and the reverse also holds. The skin effect is set only for
				// a SkinData with a non-empty Effect.
				case StatsType.PlayerSkinItem:
					{
						ItemData skinData = DataManager.Data.Items[(short)stat.Value];
						Animations[(int)AnimationState.Idle] = new Animation(new Sprite[]
						{
								TextureManager.GetCharacterSprite(skinData.File, skinData.Index, 0)
						});
						SkinData skin = skinData as SkinData;
						if (skin != null)
						{
							if (skin.Effect != "")
								CurrentSkinEffect = ParticleSystem<ParticleData>.GetParticleSystem(skin.Effect);
						}
					}
					break;
				case StatsType.PlayerType:
					CharacterType = (short)stat.Value;
					{
						GameObjectData skinData = DataManager.Data.Objects[CharacterType];
						Animations[(int)AnimationState.Idle] = new Animation(new Sprite[]
						{
							TextureManager.GetCharacterSprite(skinData.File, skinData.Index, 0)
						});
						this.SetSize(1.0f);
						this.Title = "Play as " + skinData.Id;
						break;
					}
				// A nonzero value swaps the current effect for "Revive", replacing any skin effect
				// applied earlier.
				case StatsType.HasRevived:
					if ((byte)stat.Value > 0)
						CurrentSkinEffect = ParticleSystem<ParticleData>.GetParticleSystem("Revive");
					break;
				case StatsType.PurchasedHat:
					SetHat((short)stat.Value);
					break;
				}
		}

		public void SetHat(short type)
		{
			// Type 0 or -1 clears both the hat sprite and the hat effect.
			if (type == 0 || type == -1)
			{
				SetHat(null, 1f, 0f, 0f, 0f, false);
				SetHatEffect(null);
				return;
			}
			GameObjectData itemData = null;
			// Items are checked before Objects. Offsets, scale, effect and the behind/front flags
			// apply only when the type is found in Items.
			if (GameData.Shared.Items.TryGetValue(type, out ItemData itemIDat))
			{
				itemData = itemIDat;
			}
			else if(GameData.Shared.Objects.TryGetValue(type, out GameObjectData objData))
			{
				itemData = objData;
			}
			Sprite baseSprite;
			// Skin and character data use the character sprite sheet; everything else uses a plain
			// sprite.
			if (itemData is SkinData || itemData is CharacterData)
				baseSprite = TextureManager.GetCharacterSprite(itemData.File, itemData.Index, 0);
			else
				baseSprite = TextureManager.GetSprite(itemData.File, (int)itemData.Index, false);
			var xc = 0f;
			var yc = 0f;
			var rotation = 0f;
			float scale = 1f;
			if (itemIDat != null)
			{
				xc = itemIDat.OffsetX;
				yc = itemIDat.OffsetY;
				rotation = itemIDat.OffsetRotation;
				scale = itemIDat.Scale;
				SetHatEffect(ParticleSystem<ParticleData>.GetParticleSystem(itemIDat.Effect));
			}
			// With textures present, the hat animates. Each new frame reaches UpdateHatSprite
			// through SetItemSprite.
			if (itemData.Textures.Length > 0)
			{
				HatAnimation = new Animation(itemData.File, itemData.Textures[0], itemData, false);
				HatAnimation.SetState(AnimationState.Attack, false);
				HatAnimation.FrameIncremented = SetItemSprite;
			}
			SetHat(baseSprite, scale, xc, yc, rotation, itemData.Textures.Length > 0);
			if (itemIDat != null && itemIDat.HatBehind)
				SetBehindHat(baseSprite, scale, xc, yc, rotation, itemData.Textures.Length > 0);
			// HatFront sets both the front and the behind layers, while HatBehind alone sets only
			// the behind layer.
			if (itemIDat != null && itemIDat.HatFront)
			{
				SetFrontHat(baseSprite, scale, xc, yc, rotation, itemData.Textures.Length > 0);
				SetBehindHat(baseSprite, scale, xc, yc, rotation, itemData.Textures.Length > 0);
			}
		}

		protected void SetItemSprite(int id, Sprite sprite)
		{
			UpdateHatSprite(sprite);
		}

		public override void RemovedFromWorld(World world)
		{
			base.RemovedFromWorld(world);
			// The label is not a child of this object, so it must be detached here or it would
			// stay in the text layer.
			_statsLabel?.RemoveFromParent();
		}

		public override void SetPosition(Vector3 position, float rotation, float rotateSin, float rotateCos, Vector3 scale)
		{
			base.SetPosition(position, rotation, rotateSin, rotateCos, scale);
		}

		/// <summary>
		/// The button value is not used.
		/// </summary>
		public override void Activate(int button)
		{
			Client.SendPacket(new GmLoad
			{
				CharacterId = CharacterId
			});
			Client.CurrentCharacter = CharacterId;
		}

		public override void LateUpdate(ClientTime time)
		{
			base.LateUpdate(time);
			// A CharacterType of 0 means no PlayerType stat has been processed yet. Returning here
			// keeps the class lookup below from running, and also skips the hat animation update.
			if (CharacterType == 0) return;
			HatAnimation?.Update(time.ElapsedSec);
			var maxed = 0;
			for(int i = 0; i < Stats.Length; i++)
			{
				var stat = Stats[i];
				var character = (CharacterData)DataManager.Data.Objects[CharacterType];
				var cs = character.Stats[stat];
				var s = _stats[i];
				// A stat counts as maxed when it reaches or exceeds the class Max. For example, a
				// class Attack max of 75 with _stats[2] at 75 counts as one.
				if(cs.Max <= s)
				{
					maxed++;
				}
			}
			// The label turns yellow only when all eight are maxed. Nothing here resets the colour
			// afterwards.
			if(maxed == Stats.Length)
				_statsLabel.Color = GameFormats.ConvertColor(GameColor.InformativeYellow);
			_statsLabel.Text = GetStatsString(maxed);
		}

		/// <summary>
		/// For example, 5 maxed stats give "(5/8)".
		/// </summary>
		private string GetStatsString(int maxedStats)
			=> string.Format("({0}/{1})", maxedStats, _maxStats);
	}
}
