/*
 * A platinum-priced button that buys a game package after the player confirms. The constructor
 * adds two object layers and a price node sized to half the button height, and hovering swaps
 * between the normal and highlighted button sprites. Ending a touch inside the button opens a
 * confirmation alert. After confirmation, the purchase is refused while the current map is named
 * "Vault"; otherwise the API request runs asynchronously. Its result is handled on the main
 * thread, where success records the package id, shows an alert, raises PackagePurchased and posts
 * a chat line.
 */
using System;
using System.Linq;
using JalbeVia.Data;
using JalbeVia.Structures;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.UI.Alerts;
using FensaLia.Darza.Game.UI.IxvatecPages.Titles;
using FensaLia.Darza.Networking;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Darza.Game.UI.Menus.GamePackages;

public class BuyPackageButton : SpriteNode
{
	/// <summary>
	/// Raised on the main thread only after a successful purchase; it may be left null.
	/// </summary>
	public Action PackagePurchased;
	private LabelNode _cost;
	private ItemObject _platinumSprite;
	private int _packageId;

	public BuyPackageButton(int packageId, int cost) : base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.PlatinumButton)
	{
		Touchable = true;
		SampleState = SampleStates.Point;
		_packageId = packageId;
		
		var layer = new GameObjectLayer();
		AddChild(layer);

		var overlay = new GameObjectLayer();
		AddChild(overlay);

		var price = new PriceNode(Size.Y * 0.5f, Currency.Platinum, cost, layer, overlay);
		AddChild(price);
	}

	public override void MouseEntered()
	{
		base.MouseEntered();

		SetCoords(TextureManager.LocalSprites.PlatinumButton_Highlighted, false);
	}

	public override void MouseExited()
	{
		base.MouseExited();
		
		SetCoords(TextureManager.LocalSprites.PlatinumButton, false);
	}

	public override void TouchEnded(TouchLocation touch, bool contains)
	{
		if (!contains)
		{
			return;
		}
		
		// Any answer index other than 0 cancels; "Okay" is the first button label passed below.
		Alert.Present(Scene, "Purchase Confirmation", "Are you sure you want to purchase this package?", async n =>
		{
			if (n != 0)
			{
				return;
			}
			
			if (World.Shared.MapInfo.Name == "Vault")
			{
				Alert.PresentOkay(Scene, "Error", "You cannot buy packages in the vault!");
				return;
			}
			
			var worked = await Api.BuyPackageAsync(Prefs.access_token, _packageId);
			
			var success = worked;
			// The purchase result is handled inside RunOnMainThread, so the alerts, the
			// PurchasedPackages update and the chat line run there rather than wherever the await
			// resumed.
			DarzaWindow.RunOnMainThread(() =>
			{
				if (!success)
				{
					Alert.PresentOkay(Scene, "Error Occurred", "An error occurred while purchasing package.");
					return;
				}

				Player.PurchasedPackages.Add(_packageId);
				Alert.PresentOkay(Scene, "Success", "Package was purchased successfully!");
				PackagePurchased?.Invoke();

				// First throws if Player.Packages holds no entry with this id, and by then the
				// alert and the PackagePurchased event have already run.
				var package = Player.Packages.First(a => a.Id == _packageId);
				
				World.Shared.AddChat("Successfully purchased " + package.Title + ". Check your gift chests in The Vault. Thanks for the support!", GameColor.InformativeYellow);
			});
		}, "Okay", "No");
		
		// This runs as soon as the alert is shown, before the player answers.
		base.TouchEnded(touch, contains);
	}
}
