/*
 * Shows one package product: its title, a scrolling six-column grid of what it contains, a buy
 * button, and a currencies node for gold, character unlocks and vault unlocks. The layers are made
 * in the constructor; everything else is built when the page joins a scene, because sizes come
 * from the scene. When the buy button reports a purchase, the page marks the thumbnail node it was
 * given as purchased and sends the store menu back a page.
 */
using JalbeVia.Data;
using JalbeVia.Structures;
using FensaLia.Darza.Game;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.UI.Components;
using FensaLia.Darza.Game.UI.Menus.GamePackages;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using FensaLia;
using FensaLia.Darza.Game.UI;

namespace Package
{
	public class PackagesPage : Node
	{
		public PackageProduct Product;
		
		private GameObjectLayer _gol;
		private GameObjectLayer _iconLayer;
		private GameObjectLayer _textLayer;
		private LabelNode _title;
		private ScrollPage _scrollPage;
		private BuyPackageButton _buyPackageButton;
		private PackageNode _packageNode;
		private CurrenciesNode _currenciesNode;

		private List<ItemNode> _shopItems = new List<ItemNode>();

		public PackagesPage(Vector2 size, PackageProduct product, PackageNode packageNode)
		{
			this.Size = size;
			this.Product = product;
			this._packageNode = packageNode;

			this._gol = new GameObjectLayer();
			this._gol.SortFunction = SortFunction.AddOrder;
			this._gol.Size = size;
			this.AddChild(this._gol);

			this._iconLayer = new GameObjectLayer();
			this._iconLayer.SortFunction = SortFunction.AddOrder;
			this._iconLayer.Size = size;
			this.AddChild(this._iconLayer);

			this._textLayer = new GameObjectLayer();
			this._textLayer.SortFunction = SortFunction.AddOrder;
			this._textLayer.Size = size;
			this.AddChild(this._textLayer);
		}

		protected override void OnAddToScene(Scene scene)
		{
			base.OnAddToScene(scene);
			// The setup order fixes the child order: title, scroll grid, buy button, then
			// currencies.
			this.SetupTitle(scene.Size);
			this.SetupScroll(scene.Size);
			this.SetupBuyPackage(scene.Size);
			this.SetupCurrencies(scene.Size);
		}

		protected override void OnRemoveFromScene(Scene scene)
		{
			base.OnRemoveFromScene(scene);
		}

		private void SetupTitle(Vector2 size)
		{
			this._title = new LabelNode();
			this._title.Font = GameFont.Jaunt;
			this._title.ScaleTo(size.Y * 0.08f);
			this._title.ParentAnchor = new Vector2(0.02f, 0.975f);
			this._title.Origin = new Vector2(0, 1);
			this._title.Position = new Vector3(0, 0, 0);
			this._title.Alignment = Alignment.Left;
			this._title.Text = this.Product.Title;
			this._title.SampleState = SampleStates.Point;
			// Long titles are shrunk, keeping aspect, to at most 80% of the scene width: a
			// 900-wide title in a 1000-wide scene becomes 800 wide, while a 500-wide title stays
			// 500.
			this._title.ScaleAspectWidth(Math.Min(this._title.ScaledSize.X,size.X * 0.8f));
			this._title.ForceGameObjectDraw = true;
			// Unlike KeysPage, the title is added as a child of the general layer itself.
			this._gol.AddChild(this._title);
		}

		private void SetupScroll(Vector2 size)
		{
			this._scrollPage = new ScrollPage(new Vector2(size.X, size.Y * 0.7f));
			this._scrollPage.ParentAnchor = new Vector2(0, 0.7f);
			this._scrollPage.Origin = new Vector2(0, 1);
			this._scrollPage.Columns = 6;
			this._scrollPage.MobileColumns = 6;
			this._scrollPage.XOffset = 0.15f;
			this._scrollPage.XOffsetMobile = 0.15f;
			this._scrollPage.ElementYSize = 0.4f;
			this._scrollPage.ElementYSizeMobile = 0.4f;
			this.AddChild(this._scrollPage);

			this.Repopulate();
		}

		private void SetupBuyPackage(Vector2 size)
		{
			// The button gets the product id and cost; this page only learns of a completed
			// purchase through the PackagePurchased callback.
			this._buyPackageButton = new BuyPackageButton(this.Product.Id, this.Product.Cost);
			this._buyPackageButton.ParentAnchor = new Vector2(0.5f, 0.1f);
			this._buyPackageButton.Origin = new Vector2(0.5f, 0);
			this._buyPackageButton.Position = new Vector3(0, 0, 0);
			this._buyPackageButton.ScaleAspectHeight(size.Y * 0.1f);
			this._buyPackageButton.PackagePurchased = this.PackagePurchased;
			this.AddChild(this._buyPackageButton);
		}

		private void PackagePurchased()
		{
			// The thumbnail is dimmed and made untouchable before the menu steps back, so the
			// previous page shows it as bought.
			this._packageNode.SetPurchased();
			this._packageNode.GoBackPage();
		}

		private void Repopulate()
		{
			foreach (ItemNode node in this._shopItems)
			{
				node.RemoveFromParent();
			}

			this._shopItems.Clear();
			this._scrollPage.Reset();

			// One node is added per contained item; after those, gold, character unlocks and vault
			// unlocks each get one node only when that amount is above zero, with the unlock
			// counts cast to int.
			foreach (Item item in this.Product.Items)
			{
				ItemNode sin = new ItemNode(item, this.Size.Y * 0.125f,
					this._iconLayer, this._textLayer);
				this._scrollPage.AddChild(sin);
				this._shopItems.Add(sin);
			}

			if (this.Product.Gold > 0)
			{
				ItemNode node = new ItemNode(Currency.Gold, this.Product.Gold, this.Size.Y * 0.125f,
					this._iconLayer, this._textLayer);
				this._scrollPage.AddChild(node);
				this._shopItems.Add(node);
			}

			if (this.Product.CharacterUnlocks > 0)
			{
				ItemNode node = new ItemNode(Currency.CharacterUnlock, (int) this.Product.CharacterUnlocks, this.Size.Y * 0.125f,
					this._iconLayer, this._textLayer);
				this._scrollPage.AddChild(node);
				this._shopItems.Add(node);
			}

			if (this.Product.VaultUnlocks > 0)
			{
				ItemNode node = new ItemNode(Currency.VaultUnlock, (int) this.Product.VaultUnlocks, this.Size.Y * 0.125f,
					this._iconLayer, this._textLayer);
				this._scrollPage.AddChild(node);
				this._shopItems.Add(node);
			}

			this._scrollPage.IncreaseOptionCountUntilNewLine(0);
			this._scrollPage.SkipAndGrow(4);
			this._scrollPage.CheckAlpha();
		}
		
		private void SetupCurrencies(Vector2 size)
		{
			// Currency Nodes
			this._currenciesNode = new CurrenciesNode(
				size.Y * 0.05f,
				this._textLayer,
				Currency.Gold,
				Currency.CharacterUnlock,
				Currency.VaultUnlock
			);
			this._currenciesNode.Origin = new Vector2(0.5f, 1);
			this._currenciesNode.ParentAnchor = new Vector2(0.5f, 0.85f);
			this.AddChild(this._currenciesNode);
		}
	}
}
