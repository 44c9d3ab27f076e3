/*
 * Shows a darkened full-screen overlay when the player dies, then stages its contents on timed
 * actions. The overlay fades in over 1.2 s. The player sprite fades in from 1 s and then rises,
 * and a scale action runs from 2 s. The glory counter and the Main Menu label fade in from 2.2 s,
 * and the counter counts up from 2.4 s. Tapping the label disconnects the client.
 */
using System;
using JalbeVia.Data;
using JalbeVia.Data.Entities;
using JalbeVia.Data.Items;
using JalbeVia.Data.Map;
using JalbeVia.Structures;
using WelleMex.Packets.Game.GameServer;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Networking;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Darza.Game.UI.Menus
{
	public class DeathMenu : SpriteNode
	{
		readonly GameObjectLayer GameObjects;

		public DeathMenu (Vector2 screenSize, GmDeath death, short playerType, int mask1, int mask2) : base (TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Square)
		{
			// The overlay is 4 units larger than the screen in each dimension.
			Size = screenSize + new Vector2 (4f);

			SampleState = SampleStates.Point;
			Color = Color.Black * 0.62f;
			Touchable = true;

			GameObjects = new GameObjectLayer ();
			GameObjects.Size = Size;
			AddChild (GameObjects);

			Alpha = 0f;
			RunAction (NodeAction.FadeIn (1.2f, StepModifier.ExpoOut, 1f));

			CreatePlayerSprite (playerType, mask1, mask2);
			CreateButtons (death.GloryEarned);
		}

		private void CreatePlayerSprite (short type, int mask1, int mask2)
		{
			// Tries the objects table first. When the id is missing there or maps to a static
			// object, the items table is tried. If nothing matches, data may stay null and the
			// sprite is left unset, or a static object may be kept.
			if (!GameData.Shared.Objects.TryGetValue (type, out GameObjectData data) || data != null && data is StaticObjectData) {
				if (GameData.Shared.Items.TryGetValue (type, out ItemData item)) {
					data = item;
				}
			}

			ItemObject player = new ItemObject ();
			if (data != null) {
				player.SetSprite (TextureManager.GetCharacterSprite (data.File, data.Index, 0), false);
			}
			player.ScaleAspectHeight (Size.Y * 0.4f);
			player.Alpha = 0f;
			player.Mask1 = mask1;
			player.Mask2 = mask2;
			GameObjects.AddChild (player);

			// Both sequences run at once: the fade ends at 2 s, and the scale action starts at
			// that point.
			player.RunAction (NodeAction.Sequence (NodeAction.Wait (1f), NodeAction.FadeIn (1f, StepModifier.Linear, 1f), NodeAction.MoveYTo (Size.Y * 0.25f, StepModifier.ExpoOut, 0.4f)));
			player.RunAction (NodeAction.Sequence (NodeAction.Wait (2f), NodeAction.ScaleBy (0.5f, StepModifier.ExpoOut, 0.4f)));
		}

		private void CreateButtons (int glory)
		{
			CurrencyLabel gloryEarned = new CurrencyLabel (Size.Y * 0.08f, 0, Currency.Glory);
			gloryEarned.ParentAnchor = new Vector2 (0.5f, 0.5f);

			gloryEarned.Origin = new Vector2 (0.5f, 0.5f);

			AddChild (gloryEarned);

			FadeInOther (gloryEarned, 2.2f);
			// Counts from 0 up to the glory earned over 2 s, easing out, and truncates each step
			// to an int.
			gloryEarned.RunAction (NodeAction.Sequence (NodeAction.Wait (2.4f), NodeAction.AnimateValue (0, glory, StepModifier.ExpoOut, 2f, (float value) => {
				gloryEarned.Value = (int)value;
			})));

			LabelNode toMainMenuBtn = new LabelNode ();
			toMainMenuBtn.Font = GameFont.Jaunt;
			toMainMenuBtn.ScaleTo (Size.Y * 0.08f);
			toMainMenuBtn.Origin = new Vector2 (0.5f, 1f);
			toMainMenuBtn.Touchable = true;
			toMainMenuBtn.TouchColorShift = true;
			toMainMenuBtn.ParentAnchor = new Vector2 (0.5f, 0.25f);
			toMainMenuBtn.Text = "Main Menu";
			toMainMenuBtn.SampleState = SampleStates.Point;

			toMainMenuBtn.OnTouchEnd = (Node n, TouchLocation t, bool c) => {
				if (!c) { return; }

				Client.Disconnect ("Death Menu", true);
			};

			AddChild (toMainMenuBtn);

			FadeInOther (toMainMenuBtn, 2.2f);
		}

		private void FadeInOther (Node node, float wait)
		{
			// Alpha is cleared before the wait so the node stays hidden until its fade begins.
			node.Alpha = 0f;
			node.RunAction (NodeAction.Sequence (NodeAction.Wait (wait), NodeAction.FadeIn (1f, StepModifier.ExpoOut, 1f)));
		}
	}
}
