/*
 * Lays child nodes out in pages of three across its own width and slides them all left or right by
 * one width per page turn. AddNode fixes each node's horizontal anchor from its index.
 * RepositionNodes then offsets every node by its page and sets Pages. NextPage and PreviousPage
 * start a timed move that LateUpdate counts down, and page turns are ignored while that timer
 * runs.
 */
using System;
using System.Collections.Generic;
using JalbeVia.Structures;
using FensaLia.Darza.Game;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;

namespace Package
{
	public class ConveyorNode : Node
	{
		public const int NodesPerScreen = 3;
		public const float AnimationTime = 0.3f;

		public List<Node> Nodes;
		public int Pages;

		public bool FirstPage
		{
			get { return this._currentPage == 0; }
		}

		public bool LastPage
		{
			get { return this._currentPage == this.Pages - 1; }
		}

		private int _currentPage;
		private bool _animating;
		private float _animationTime;

		public ConveyorNode(Vector2 size)
		{
			this.Size = size;
			this.Nodes = new List<Node>();
		}

		public void AddNode(Node node)
		{
			// The slot comes from the count before this node is added: the seventh node (Count 6)
			// gets 6 % 3 = 0, the left anchor 0.25.
			switch (this.Nodes.Count % NodesPerScreen)
			{
				case 0:
					node.ParentAnchor = new Vector2(0.25f, 0.5f);
					break;
				case 1:
					node.ParentAnchor = new Vector2(0.5f, 0.5f);
					break;
				case 2:
					node.ParentAnchor = new Vector2(0.75f, 0.5f);
					break;
			}

			this.Nodes.Add(node);
			this.AddChild(node);
		}

		public void NextPage()
		{
			// Turns are dropped while a move is running, so overlapping moves are never started
			// from a half-moved Position.X.
			if (this._animating)
			{
				return;
			}

			this._currentPage++;

			foreach (Node child in this.Nodes)
			{
				child.RunAction(
					NodeAction.MoveXTo(child.Position.X - this.Size.X, StepModifier.Step, AnimationTime));
			}

			this._animationTime = AnimationTime;
			this._animating = true;
		}

		public void PreviousPage()
		{
			if (this._animating)
			{
				return;
			}

			this._currentPage--;

			foreach (Node child in this.Nodes)
			{
				child.RunAction(
					NodeAction.MoveXTo(child.Position.X + this.Size.X, StepModifier.Step, AnimationTime));
			}

			this._animationTime = AnimationTime;
			this._animating = true;
		}

		public void RepositionNodes()
		{
			// Ceiling division: 7 nodes give 2 full pages plus a remainder, so 3 pages, and node 6
			// sits at X = 2 * Size.X. Pages stays 0 until this runs.
			int pages = this.Nodes.Count / NodesPerScreen;
			if (this.Nodes.Count % NodesPerScreen != 0)
			{
				pages++;
			}

			for (int page = 0; page < pages; page++)
			{
				for (int i = 0; i < NodesPerScreen; i++)
				{
					int index = i + (page * NodesPerScreen);
					if (this.Nodes.Count <= index)
					{
						break;
					}

					this.Nodes[index].Position = new Vector3(this.Size.X * page, 0, 0);
				}
			}
			
			this.Pages = pages;
		}

		public override void LateUpdate(ClientTime time)
		{
			base.LateUpdate(time);

			// The timer runs down by elapsed seconds, and _animating clears once it reaches zero
			// or below, which unblocks the next page turn.
			if (this._animationTime > 0)
			{
				this._animating = true;
				this._animationTime -= time.ElapsedSec;
			}

			if (this._animationTime <= 0)
			{
				this._animating = false;
			}
		}
	}
}
