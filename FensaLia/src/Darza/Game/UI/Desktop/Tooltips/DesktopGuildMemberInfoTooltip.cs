/*
 * Builds a hover card for a guild member: a character sprite, the member's name, online status
 * with server, last-online time when offline, and join date. Every node goes into one
 * bottom-left-anchored layer and passes through ProcessSize. Sizes and gaps are derived from the
 * name label's scale s. The nodes are stacked downward, and the tooltip's Size is copied from
 * _window at the end.
 */
using System;
using JalbeVia.Data;
using FensaLia.Data;
using Microsoft.Xna.Framework;
using JalbeVia.Data.Items;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Darza.Game.Objects;

namespace FensaLia.Darza.Game.UI.Desktop.Tooltips
{
    public class DesktopGuildMemberInfoTooltip : DesktopTooltip<WelleMex.Structures.Guilds.GuildMemberInfo>
    {
        public DesktopGuildMemberInfoTooltip(WelleMex.Structures.Guilds.GuildMemberInfo value) : base(value)
        {
			SetWindowColor(UIColors.AccentGray);

			Vector2 pt = new Vector2(0, 1);

			GameObjectLayer mainLayer = new GameObjectLayer
			{
				ParentAnchor = pt,
				Origin = pt,
			};
			AddChild(mainLayer);

			int characterSize = 32;
			GameObjectData spriteData = null;
			GameObjectData equipData = null;

			// A skin of -1 or 0 skips lookup. Otherwise the code tries the item table first and
			// the object table second. If neither yields data, the "Spirit" object is used.
			if (value.Skin != -1 && value.Skin != 0)
			{
				ItemData itemData;
				if (!GameData.Shared.Items.TryGetValue(value.Skin, out itemData))
					GameData.Shared.Objects.TryGetValue(value.Skin, out equipData);
				spriteData = itemData;
				if (spriteData == null)
					spriteData = equipData;
			}

			if (spriteData == null)
				spriteData = GameData.Shared.ObjectsId["Spirit"];

			Sprite spr = TextureManager.GetCharacterSprite(spriteData.File, spriteData.Index);
			ItemObject character = new ItemObject(spr);
			// The character sprite is 32 * 0.75 = 24 high.
			character.ScaleAspectHeight(characterSize * 0.75f);
			character.Origin = pt;
			character.Mask1 = value.Mask1;
			character.Mask2 = value.Mask2;
			ProcessSize(character);

			mainLayer.AddChild(character);

			LabelNode ln = new LabelNode
			{
				SampleState = SampleStates.Point,
				Font = GameFont.Jaunt32,
				Bold = true,
				Text = value.Name,
				Color = _textColor,
			};
			ln.ScaleTo(characterSize * 0.6f);
			// Caps the name's width at half of at most 200, so a name 300 wide shrinks to 100
			// while keeping its aspect ratio.
			ln.ScaleAspectWidth(Math.Min(ln.Size.X, 200) * 0.5f);

			ln.ParentAnchor = pt;
			ln.Origin = pt;

			// The name starts 30 units right of the character (24 plus 6) and is centred against
			// the sprite's 24-unit height, minus 4.
			ln.Position = character.Position + new Vector3(characterSize * 0.75f + 6, -(characterSize * 0.75f) / 2f + ln.ScaledSize.Y / 2f - 4, 0);
			mainLayer.AddChild(ln);
			ProcessSize(ln);

			// s is the name's final X scale after the width cap, and it scales the vertical gaps
			// below.
			float s = ln.Scale.X;

			// status
			string colStr = value.Online ? "0x32cd32" : "0xff0000";

			LabelNode lnGuild = new LabelNode
			{
				Font = GameFont.Jaunt32,
				Text = "<c#" + colStr + ">" +
					(value.Online ? "Online" : "Offline") + "<c/>" +
					(value.Online ? "\n<c#e8e881>" + value.ServerName + "<c/>" : ""),
			};
			// The status block sits 8 * s below the name, at 0.6 of the name's scale. When the
			// member is online, the server name is added as a second line.
			lnGuild.Position = new Vector3(0, ln.Position.Y - ln.ScaledSize.Y - 8 * s, 0);
			lnGuild.Scale = ln.Scale * 0.6f;
			lnGuild.Origin = pt;

			mainLayer.AddChild(lnGuild);
			ProcessSize(lnGuild);

			Vector3 newPos = lnGuild.Position;
			newPos.Y -= lnGuild.ScaledSize.Y + 20 * s;

			if (!value.Online)
			{
				string time = value.LastOnline.ToString(DarzaWindow.Broker.GetCultureInfo().DateTimeFormat.ShortDatePattern);
				// Under an hour shows the Minutes component: for example, 45 minutes ago gives "45
				// minutes ago". Under a day shows the Hours component, so 90 minutes gives "1
				// hours ago". Anything older keeps the short date.
				if (DateTime.UtcNow - value.LastOnline < TimeSpan.FromHours(1))
				{
					time = (DateTime.UtcNow - value.LastOnline).Minutes + " minutes ago";
				}
				else if (DateTime.UtcNow - value.LastOnline < TimeSpan.FromDays(1))
				{
					time = (DateTime.UtcNow - value.LastOnline).Hours + " hours ago";
				}

				LabelNode lnLastOnline = new LabelNode
				{
					Font = GameFont.Jaunt32,
					Text = "Last Online" + 
						"\n<c#0xb5b5b5>" + time + "<c/>",
				};
				lnLastOnline.Position = new Vector3(0, lnGuild.Position.Y - lnGuild.ScaledSize.Y - 12 * s, 0);
				lnLastOnline.Scale = ln.Scale* 0.66f;
				lnLastOnline.Origin = pt;

				mainLayer.AddChild(lnLastOnline);
				ProcessSize(lnLastOnline);

				// newPos moves below the last-online block, so the join date follows it. When the
				// member is online, newPos stays below the status block.
				newPos = lnLastOnline.Position;
				newPos.Y -= lnLastOnline.ScaledSize.Y + 20 * s;
			}

			string strJoinDate = value.JoinDate.ToString(DarzaWindow.Broker.GetCultureInfo().DateTimeFormat.ShortDatePattern);
			// Join dates before the fixed cutoff show a label in place of a date.
			if (value.JoinDate < new DateTime(2021, 08, 11))
				strJoinDate = "Age of Heroes";
			LabelNode lnJoinDate = new LabelNode
			{
				Font = GameFont.Jaunt32,
				Text = "Join Date" +
					"\n<c#0xb5b5b5>" + strJoinDate + "<c/>",
			};
			lnJoinDate.Position = new Vector3(0, newPos.Y, 0);
			lnJoinDate.Scale = ln.Scale * 0.66f;
			lnJoinDate.Origin = pt;

			mainLayer.AddChild(lnJoinDate);
			ProcessSize(lnJoinDate);

			// Copies the window size after every ProcessSize call, so Size reflects all added
			// labels.
			Size = _window.Size;
		}

		public void RemoveLeftClickText()
		{
		}

		static readonly Color _textColor = new Color(255, 255, 255);

        public override bool ValueEquals(object other)
        {
            if (!(other is WelleMex.Structures.Guilds.GuildMemberInfo item))
                return false;

            // Compares GetHash of the candidate with _hash. Any other type returns false.
            return GetHash(item) == _hash;
        }
		
        protected override int GetHash(WelleMex.Structures.Guilds.GuildMemberInfo value)
        {
            return value.GetHashCode();
        }
    }
}
