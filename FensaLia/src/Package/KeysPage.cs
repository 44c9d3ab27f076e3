/*
 * Builds a page with a fixed title and a scrolling six-column grid of every buyable item whose id
 * contains " Key". Three layers are added in the constructor, for general, icon and text drawing.
 * The title and grid are built only when the page joins a scene, because their sizes come from the
 * scene. Repopulate clears the grid and refills it with one shop item node per matching item, and
 * these nodes share the icon and text layers.
 */
using JalbeVia.Data;
using JalbeVia.Data.Items;
using FensaLia;
using FensaLia.Darza.Game;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.UI.Components;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Linq;

namespace Package
{
	public class KeysPage : Node
	{
		private GameObjectLayer _gol;
		private GameObjectLayer _iconLayer;
		private GameObjectLayer _textLayer;
		private LabelNode _title;
		private ScrollPage _scrollPage;

		private List<ShopItemNode> _shopItems = new List<ShopItemNode>();

		public KeysPage(Vector2 size)
		{
			this.Size = size;

			// The three layers share the page's size, sort by add order, and are added in the
			// order general, icons, text.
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
			this.SetupTitle(scene.Size);
			this.SetupScroll(scene.Size);
		}

		protected override void OnRemoveFromScene(Scene scene)
		{
			base.OnRemoveFromScene(scene);
		}

		private void SetupTitle(Vector2 size)
		{
			// The title stays a child of this page for layout but is also registered draw-only
			// with the general layer; its height is 8% of the scene height.
			this._title = new LabelNode();
			this._title.Font = GameFont.Jaunt;
			this._title.Color = ColorUtils.GetColor("#91afcf", 1);
			this._title.ScaleTo(size.Y * 0.08f);
			this._title.ParentAnchor = new Vector2(0.02f, 0.975f);
			this._title.Origin = new Vector2(0, 1);
			this._title.Position = new Vector3(0, 0, 0);
			this._title.Alignment = Alignment.Left;
			this._title.Text = "Platino's Keys";
			this._title.SampleState = SampleStates.Point;
			this._title.ForceGameObjectDraw = true;
			this.AddChild(this._title);
			this._gol.AddDrawOnly(this._title);
		}

		private void SetupScroll(Vector2 size)
		{
			this._scrollPage = new ScrollPage(new Vector2(size.X, size.Y * 0.7f));
			this._scrollPage.ParentAnchor = new Vector2(0, 0.7f);
			this._scrollPage.Origin = new Vector2(0, 1);
			this._scrollPage.Columns = 6;
			this._scrollPage.MobileColumns = 6;
			this._scrollPage.XOffset = 0.15f;
			this._scrollPage.ElementYSize = 0.4f;
			this._scrollPage.XOffsetMobile = 0.15f;
			this._scrollPage.ElementYSizeMobile = 0.4f;
			this.AddChild(this._scrollPage);

			this.Repopulate();
		}

		private void Repopulate()
		{
			// Old nodes are detached and the list and scroll state are reset first, so repeated
			// calls replace the grid rather than append to it.
			foreach (ShopItemNode node in this._shopItems)
			{
				node.RemoveFromParent();
			}

			this._shopItems.Clear();
			this._scrollPage.Reset();

			foreach (ItemData data in
			         GameData.Shared.BuyableItems.Values.Where(data => data.Id.Contains(" Key")).ToArray())
			{
				// Item size is an eighth of the page height, so an 800-high page gives 100; the
				// scene size is not used here.
				ShopItemNode sin = new ShopItemNode(data.Type, this.Size.Y * 0.125f,
					this._iconLayer, this._textLayer);
				this._scrollPage.AddChild(sin);
				this._shopItems.Add(sin);
			}

			this._scrollPage.CheckAlpha();
		}
	}
}
