/*
 * Shows one purchasable package: a banner, a gold amount, item icons on eight anchor slots, and a
 * buy button that carries the id, price and purchase callback. The constructor builds the fixed
 * layout and then calls PopulateItems, which creates one ItemObject per item with an optional
 * quantity label. For skins and textured items, PopulateItems also adds an Animation whose frame
 * callback swaps the sprite while keeping the icon's base height. LateUpdate advances those
 * animations each frame and keeps any skin particle effects following their icons. The
 * _itemSprites, _animations and _skinEffects arrays share the same item index.
 */
using System;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.ParticleSystems;
using JalbeVia.Data;
using JalbeVia.Data.Items;
using JalbeVia.Structures;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Graphics.Data;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using SpriteNode = FensaLia.Nodes.SpriteNode;
using ItemObject = FensaLia.Darza.Game.Objects.ItemObject;
using Animation = FensaLia.Darza.Game.Objects.Animation;

namespace FensaLia.Darza.Game.UI.Menus.GamePackages;

public class PackageItems : Node
{
	private static readonly Vector2 TotalSize = new Vector2(500, 500);
	private static readonly Vector2 BannerSize = new Vector2(500, 100);
	private readonly SpriteNode _banner;
	private readonly BuyPackageButton _buyPackage;
	/// <summary>
	/// Slots in fill order: four across at height 0.9, then four across at 0.7. The item at index i
	/// takes slot i, so a package can show at most eight items.
	/// </summary>
	private readonly Vector2[] _anchorPositions = {
		new Vector2(0.2f, 0.9f),
		new Vector2(0.4f, 0.9f),
		new Vector2(0.6f, 0.9f),
		new Vector2(0.8f, 0.9f),
		new Vector2(0.2f, 0.7f),
		new Vector2(0.4f, 0.7f),
		new Vector2(0.6f, 0.7f),
		new Vector2(0.8f, 0.7f),
	};

	private readonly Animation[] _animations;
	private readonly GameObjectLayer _gol;
	private readonly GoldDisplay _goldDisplay;
	private readonly Item[] _items;
	private readonly ParticleSystem<ParticleData>[] _skinEffects;
	/// <summary>
	/// Filled by PopulateItems; LateUpdate reads it with the same index as _skinEffects to place
	/// each effect.
	/// </summary>
	private ItemObject[] _itemSprites;
	private BuyPackageButton _buyPackageButton;

	/// <summary>
	/// The id, cost and packagePurchased values are handed to the buy button. Gold is shown with
	/// "n0" formatting, so 12500 appears as "12,500" under a culture that uses comma separators.
	/// </summary>
	public PackageItems(int id, Action packagePurchased, GameTexture banner, Item[] items, int gold = 0, int cost = 20)
	{
		Size = TotalSize;

		_banner = new SpriteNode(banner);
		_banner.Origin = new Vector2(0.5f, 1);
		_banner.ParentAnchor = new Vector2(0.5f, 1);
		_banner.SampleState = SampleStates.Point;
		AddChild(_banner);

		_items = items;

		_animations = new Animation[items.Length];
		_skinEffects = new ParticleSystem<ParticleData>[items.Length];

		_gol = new GameObjectLayer();
		// The layer is 500 wide and 400 high, which is the total size less the banner height.
		_gol.Size = new Vector2(TotalSize.X, TotalSize.Y - BannerSize.Y);
		_gol.Origin = new Vector2(0.5f, 0);
		_gol.ParentAnchor = new Vector2(0.5f, 0);
		AddChild(_gol);

		_goldDisplay = new GoldDisplay(50, _gol);
		_goldDisplay.ParentAnchor = new Vector2(0.5f, 0.425f);
		_goldDisplay.UpdateGold(gold.ToString("n0"));
		AddChild(_goldDisplay);

		var goldPlus = new SpriteNode(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Gold_Plus);
		goldPlus.ScaleAspectHeight(25);
		// The negative x anchor puts the plus icon just left of the gold display.
		goldPlus.ParentAnchor = new Vector2(-0.075f, 0.5f);
		_goldDisplay.AddChild(goldPlus);

		_buyPackage = new BuyPackageButton(id, cost);
		_buyPackage.PackagePurchased = packagePurchased;
		_buyPackage.ScaleAspectHeight(60);
		_buyPackage.ParentAnchor = new Vector2(0.5f, 0.1f);
		_buyPackage.Origin = new Vector2(0.5f, 0);
		AddChild(_buyPackage);

		PopulateItems();
	}
	
	private void PopulateItems()
	{
		_itemSprites = new ItemObject[_items.Length];

		for (var i = 0; i < _itemSprites.Length; i++)
		{
			var item = _items[i];
			var data = item.Data;

			// Skins take their sprite from the character sprite lookup and all other items from
			// the general one, both by File and Index.
			var sprite = (item.Data is SkinData ? TextureManager.GetCharacterSprite(item.Data.File, item.Data.Index) : TextureManager.GetSprite(item.Data.File, item.Data.Index))!;
			
			var itemObject = new ItemObject(sprite);
			itemObject.GlowColor = Color.Black;
			itemObject.ScaleAspectHeight(80);
			itemObject.ParentAnchor = _anchorPositions[i];
			_itemSprites[i] = itemObject;
			_gol.AddChild(itemObject);


			// This is the height set by ScaleAspectHeight(80). Each later resize in this method
			// and in the frame callback makes the sprite's shorter side equal this value.
			var defaultSize = itemObject.Size.Y;

			// A quantity such as "x3" appears only for counts above 1. It shares the icon's anchor
			// so it stays over the icon.
			if (item.Count > 1)
			{
				var quantity = new LabelNode
							   {
								   Font = GameFont.Jaunt,
								   Text = "x" + item.Count
							   };
				quantity.Origin = new Vector2(0.122f, 1.5f);
				quantity.ParentAnchor = itemObject.ParentAnchor;
				quantity.ScaleAspectHeight(30);
				_gol.AddChild(quantity);
			}
			
			// For example, with defaultSize 80, a 32x16 sprite has aspect 0.5 and becomes 160x80,
			// while a 16x32 sprite becomes 80x160.
			if (itemObject.Coords.Width > itemObject.Coords.Height)
			{
				var aspect = (float)itemObject.Coords.Height / itemObject.Coords.Width;
				itemObject.Size = new Vector2(defaultSize / aspect, defaultSize);
			}
			else
			{
				var aspect = (float)itemObject.Coords.Width / itemObject.Coords.Height;
				itemObject.Size = new Vector2(defaultSize, defaultSize / aspect);
			}

			// Non-skin items without textures keep their static icon and leave a null slot in
			// _animations, which LateUpdate skips.
			if (data.Textures.Length == 0 && data is not SkinData)
			{
				continue;
			}


			Animation animation;

			if (data is SkinData skinData)
			{
				animation = new Animation(data);

				// A particle effect is created only for a non-empty Effect name. It starts 0.4 of
				// the icon's Y scale below the icon, is only drawn by the layer, and is updated in
				// LateUpdate.
				if (skinData.Effect != "")
				{
					var effect = ParticleSystem<ParticleData>.GetParticleSystem(skinData.Effect);
					effect.SetExactScale(itemObject.ExactScale);
					effect.SetExactPosition(itemObject.ExactPosition - new Vector3(0, itemObject.Scale.Y, 0) * 0.4f);
					_skinEffects[i] = effect;
					_gol.AddDrawOnly(effect);
				}
			}
			else
			{
				// Non-skin animations start from the item's first texture entry.
				animation = new Animation(data.File, data.Textures[0], data, false);
			}

			animation.SetState(AnimationState.Move, false);
			// On every frame change, large frames get a horizontal origin of 0.25 and the rest are
			// centred. The new sprite is then resized with the same shorter-side rule, using this
			// item's captured defaultSize.
			animation.FrameIncremented = (id, sprite) =>
										 {
											 var texture = sprite.Texture;
											 var coords = sprite.Coords;
											 if (sprite.Large)
											 {
												 itemObject.Origin = new Vector2(0.25f, 0.5f);
											 }
											 else
											 {
												 itemObject.Origin = new Vector2(0.5f, 0.5f);
											 }

											 itemObject.SetSprite(new SpriteData
															 {
																 Texture = texture,
																 Coords = coords
															 }
														 );


											 if (itemObject.Coords.Width > itemObject.Coords.Height)
											 {
												 var aspect = (float)itemObject.Coords.Height / itemObject.Coords.Width;
												 itemObject.Size = new Vector2(defaultSize / aspect, defaultSize);
											 }
											 else
											 {
												 var aspect = (float)itemObject.Coords.Width / itemObject.Coords.Height;
												 itemObject.Size = new Vector2(defaultSize, defaultSize / aspect);
											 }
										 };
			_animations[i] = animation;
		}
	}
	
	public override void LateUpdate(ClientTime time)
	{
		base.LateUpdate(time);

		// Each non-null animation is advanced by the elapsed seconds, which may fire its
		// FrameIncremented callback and resize the icon.
		foreach (var animation in _animations)
		{
			if (animation == null)
			{
				continue;
			}

			animation.Update(time.ElapsedSec);
		}
		
		for (var i = 0; i < _skinEffects.Length; i++)
		{
			if (_skinEffects[i] == null)
			{
				continue;
			}

			var itemObject = _itemSprites[i];
			var effect = _skinEffects[i];
			effect.Update(time);
			// Scale and position are recomputed after the animations run, because a frame change
			// can alter the icon's Size. The offset is 0.4 of the icon's scaled height below its
			// position.
			effect.SetExactScale(itemObject.ExactScale * new Vector3(itemObject.Size.X, itemObject.Size.Y, itemObject.Size.Y));
			effect.SetExactPosition(itemObject.ExactPosition - new Vector3(0, itemObject.Size.Y * itemObject.ExactScale.Y, 0) * 0.4f);
			effect.LateUpdate(time);
		}
	}
}
