/*
 * Touchable thumbnail for one package product, using the package texture keyed by the product's
 * thumbnail. A touch that ends inside it calls OnClick with the product and this node. Mouse hover
 * grows it by a fifth of GrowScale.
 */
using System;
using JalbeVia.Data;
using JalbeVia.Structures;
using FensaLia.Darza.Game.UI;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework;

namespace Package
{
	public class PackageNode : SpriteNode
	{
		public PlatinosStoreMenu PlatinosStoreMenu;
		public PackageProduct Product;

		public Action<PackageProduct, PackageNode> OnClick;

		public PackageNode(PackageProduct product) : base(TextureManager.Packages[product.Thumbnail])
		{
			this.Product = product;
			this.Touchable = true;
		}

		public void SetPurchased()
		{
			// The package is shown as bought by dimming it and turning off Touchable.
			this.Color = Color.DimGray;
			this.Touchable = false;
		}

		public void GoBackPage()
		{
			// PlatinosStoreMenu is a public field that the owner must assign before this is
			// called.
			this.PlatinosStoreMenu.GoBackPage();
		}

		public override void TouchEnded(TouchLocation touch, bool contains)
		{
			base.TouchEnded(touch, contains);
			if (!contains)
			{
				return;
			}

			this.OnClick?.Invoke(this.Product, this);
		}

		public override void MouseEntered()
		{
			base.MouseEntered();
			this.RemoveAction("Scale");
			// The named "Scale" action is removed first, so a hover change always replaces the
			// previous scale move instead of running beside it.
			this.RunAction(NodeAction.ScaleTo(this.GrowScale *1.2f, StepModifier.Step, 0.2f), "Scale");
		}

		public override void MouseExited()
		{
			base.MouseExited();
			this.RemoveAction("Scale");
			this.RunAction(NodeAction.ScaleTo(this.GrowScale, StepModifier.Step, 0.2f), "Scale");
		}
	}
}
