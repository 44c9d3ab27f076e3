/*
 * Shows a guild's level icon, name and rank icon in a row inside a GameObjectLayer, or the text
 * "Guildless" alone when there is no guild. UpdateGuild sets rank, then level, then name. Each
 * setter skips work when the value has not changed. Resize hides or shows the icons and lays out
 * the row whenever the guild presence or name changes. When MyGuildDisplay is set, LateUpdate
 * re-reads the level icon from the local player every frame. That overrides any level passed in.
 */
using System;
using FensaLia.Data;
using FensaLia.Darza.Game.Objects;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using JalbeVia.Structures;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using FensaLia.Darza.Game.Objects.Entities;
using JalbeVia.Data;

namespace FensaLia.Darza.Game.UI
{
    public class GuildDisplay : Node
    {
        public bool MyGuildDisplay;
        private readonly float displayHeight;
        private readonly GameObjectLayer gol;
        private readonly LabelNode nameLabel;
        private readonly ItemObject rankItem;
        private readonly ItemObject levelItem;
        private string previousName;
        private int previousLevel;
        private int previousRank;
        private bool hasGuild = true;

        /// <summary>
        /// An empty name means no guild. previousLevel is not seeded here, so the first UpdateLevel
        /// with a non-zero level always replaces the sprite.
        /// </summary>
        public GuildDisplay(float height, string name = "", int rank = 0, int level = 1) : base()
        {
            displayHeight = height;
            previousRank = rank;
            hasGuild = !string.IsNullOrEmpty(name);

            gol = new GameObjectLayer();
            gol.ParentAnchor = new Vector2(0, 0.5f);
            gol.Origin = new Vector2(0, 0.5f);
            AddChild(gol);

            // name display
            {
                rankItem = new ItemObject(TextureManager.GetGuildRank(rank));
                rankItem.ParentAnchor = new Vector2(0, 0.5f);
                rankItem.Origin = new Vector2(0, 0.5f);
                rankItem.SampleState = SampleStates.Point;
                rankItem.ScaleAspectHeight(height);
                gol.AddChild(rankItem);

                levelItem = new ItemObject();
                levelItem.SetSprite(LevelSprite(level), false);
                levelItem.ScaleAspectHeight(height);
                levelItem.ParentAnchor = new Vector2(0, 0.5f);
                levelItem.Origin = new Vector2(0, 0.5f);
                levelItem.SampleState = SampleStates.Point;
                gol.AddChild(levelItem);

                nameLabel = new LabelNode();
                nameLabel.Font = GameFont.Jaunt32;
                nameLabel.Color = ColorUtils.GetColor("#7FFF7F");
                nameLabel.Outlined = true;
                nameLabel.ParentAnchor = new Vector2(0, 0.5f);
                nameLabel.Origin = new Vector2(0, 0.5f);
                nameLabel.Position = new Vector3(levelItem.ScaledSize.X + 5, -3, 0);
                nameLabel.SampleState = SampleStates.Linear;
                // Sets the text and calls Resize before the label is scaled; Resize runs again at
                // the end of the constructor with the final scale.
                UpdateName(name);
                nameLabel.ScaleTo(height);
                gol.AddChild(nameLabel);

                rankItem.Position.X = nameLabel.Position.X + nameLabel.ScaledSize.X + 2;
            }

            Resize();
        }

        /// <summary>
        /// With a guild, the level icon sits at the left, the name follows 5 units later and the
        /// rank icon 2 units after the name. Without a guild, both icons are hidden and the name
        /// starts at x 0.
        /// </summary>
        private void Resize()
        {
            rankItem.Hidden = !hasGuild;
            levelItem.Hidden = !hasGuild;
            if (hasGuild)
            {
                Size = new Vector2(nameLabel.ScaledSize.X + rankItem.ScaledSize.X + levelItem.ScaledSize.X + 5, displayHeight);
                nameLabel.Position = new Vector3(levelItem.ScaledSize.X + 5, -3, 0);
                rankItem.Position.X = nameLabel.Position.X + nameLabel.ScaledSize.X + 2;
            }
            else
            {
                Size = new Vector2(nameLabel.ScaledSize.X, displayHeight);
                nameLabel.Position = new Vector3(0, -3, 0);
            }
            gol.Size = Size;
        }

        /// <summary>
        /// Only for the local player's display; the level icon is reset from the player's
        /// GuildLevel on every frame.
        /// </summary>
        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);

            if (MyGuildDisplay && World.Shared.Player != null)
            {
                var player = World.Shared.Player;
                var sprite = LevelSprite(player.GuildLevel); 
                levelItem.SetSprite(sprite, true);
            }
        }

        /// <summary>
        /// Name comes last because UpdateName is the only setter that calls Resize.
        /// </summary>
        public void UpdateGuild(string name, int rank, int level)
        {
            UpdateRank(rank);
            UpdateLevel(level);
            UpdateName(name);
        }

        public void UpdateName(string name)
        {
            // Losing a guild clears previousName to an empty string, so a later empty name is
            // skipped by the equality check.
            if (hasGuild && string.IsNullOrEmpty(name))
            {
                hasGuild = false;
                nameLabel.Text = "Guildless";
                previousName = "";
                Resize();
                return;
            }
            if (previousName == name)
                return;
            previousName = name;

            // Any new name recomputes guild presence, so a non-empty name brings the icons back.
            hasGuild = !string.IsNullOrEmpty(name);
            nameLabel.Text = hasGuild ? name : "Guildless";
            Resize();
        }

        /// <summary>
        /// Skips reloading the rank sprite when the rank is unchanged.
        /// </summary>
        public void UpdateRank(int rank)
        {
            if (previousRank == rank)
                return;
            previousRank = rank;

            rankItem.SetSprite(TextureManager.GetGuildRank(rank));
        }

        /// <summary>
        /// Skips reloading the level sprite when the level is unchanged.
        /// </summary>
        public void UpdateLevel(int level)
        {
            if (previousLevel == level)
                return;
            previousLevel = level;

            levelItem.SetSprite(LevelSprite(level));
        }

        /// <summary>
        /// Looks up the texture by the level data's file and index.
        /// </summary>
        private Sprite LevelSprite(int level)
        {
            var gobj = LevelObj(level);
            return TextureManager.GetSprite(gobj.File, (int)gobj.Index);
        }

        private GameObjectData LevelObj(int level)
        {
            // Levels 1 to 5 and 19 map to fixed entries in the item table; any other level falls
            // back to an entry in the object table.
            return level switch
            {
                1 => DataManager.Data.Items[(short)609],
                2 => DataManager.Data.Items[(short)610],
                3 => DataManager.Data.Items[(short)611],
                4 => DataManager.Data.Items[(short)612],
                5 => DataManager.Data.Items[(short)613],
                19 => DataManager.Data.Items[(short)1052],
                _ => DataManager.Data.Objects[(short)609],
            };
        }
    }
}
