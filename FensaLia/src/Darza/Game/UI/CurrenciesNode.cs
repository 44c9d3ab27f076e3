/*
 * Builds a horizontal strip of currency readouts and keeps it current. The constructor creates one
 * display for each requested currency, anchored at this node's vertical middle, then lays them out
 * left to right. LateUpdate pushes fresh values from the player into each display every frame and
 * repeats the same layout, because new text can change a display's width. Displays that were not
 * requested stay null, and every step checks for null before it touches one.
 */
using JalbeVia.Structures;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI
{
    public class CurrenciesNode : Node
    {
        public PlatinumDisplay PlatinumDisplay { get; private set; }

        public GoldDisplay GoldDisplay { get; private set; }

        public GloryDisplay GloryDisplay { get; private set; }
        
        public CharacterUnlockersNode CharacterUnlockersNode { get; private set; }
        public VaultUnlockersNode VaultUnlockersNode { get; private set; }

        /// <summary>
        /// Currencies may arrive in any order, but the layout always uses a fixed order: Platinum,
        /// Gold, Glory, character unlockers, then vault unlockers. An empty array creates no
        /// children and leaves Size at (0, height). A currency listed twice adds a second child,
        /// while the property keeps only the last one created.
        /// </summary>
        public CurrenciesNode(float height, GameObjectLayer gol, params Currency[] currencies)
        {
            for (var i = 0; i < currencies.Length; i++)
            {
                switch (currencies[i])
                {
                    case Currency.Platinum:

                        PlatinumDisplay = new PlatinumDisplay(height, gol);
                        // An Origin and ParentAnchor of (0, 0.5) pin the display's left-middle
                        // point to this node's left-middle. Position.X alone then sets where it
                        // sits, and all displays share one vertical centre.
                        PlatinumDisplay.Origin = new Vector2(0f, 0.5f);
                        PlatinumDisplay.ParentAnchor = new Vector2(0f, 0.5f);
                        AddChild(PlatinumDisplay);

                        break;

                    case Currency.Gold:

                        GoldDisplay = new GoldDisplay(height, gol);
                        GoldDisplay.Origin = new Vector2(0f, 0.5f);
                        GoldDisplay.ParentAnchor = new Vector2(0f, 0.5f);
                        AddChild(GoldDisplay);

                        break;

                    case Currency.Glory:

                        GloryDisplay = new GloryDisplay(height, gol);
                        GloryDisplay.Origin = new Vector2(0f, 0.5f);
                        GloryDisplay.ParentAnchor = new Vector2(0f, 0.5f);
                        AddChild(GloryDisplay);

                        break;

                    case Currency.Character_Unlock:

                        CharacterUnlockersNode = new CharacterUnlockersNode(height, gol);
                        CharacterUnlockersNode.Origin = new Vector2(0f, 0.5f);
                        CharacterUnlockersNode.ParentAnchor = new Vector2(0f, 0.5f);
                        AddChild(CharacterUnlockersNode);
                        break;

                    case Currency.Vault_Unlock:

                        VaultUnlockersNode = new VaultUnlockersNode(height, gol);
                        VaultUnlockersNode.Origin = new Vector2(0f, 0.5f);
                        VaultUnlockersNode.ParentAnchor = new Vector2(0f, 0.5f);
                        AddChild(VaultUnlockersNode);
                        break;
                }
            }

            // Position
            float x = 0, step = 40f;
            // Each display is placed at the running x, then x grows by 1.1 times its scaled width.
            // A further gap of 40 times the previous display's Scale.Y is added only when the
            // display just before it in the fixed order exists. Example: a Platinum display 100
            // wide with Scale.Y 0.5 sits at 0, x becomes 110, the gap adds 20, and Gold starts at
            // 130.
            if (PlatinumDisplay != null)
            {
                PlatinumDisplay.Position = new Vector3(x, 0, 0);
                x += PlatinumDisplay.ScaledSize.X * 1.1f;
            }

            if (GoldDisplay != null)
            {
                if (PlatinumDisplay != null)
                {
                    x += PlatinumDisplay.Scale.Y * step;
                }

                GoldDisplay.Position = new Vector3(x, 0, 0);
                x += GoldDisplay.ScaledSize.X * 1.1f;
            }

            if (GloryDisplay != null)
            {
                if (GoldDisplay != null)
                {
                    x += GoldDisplay.Scale.Y * step;
                }

                GloryDisplay.Position = new Vector3(x, 0, 0);
                x += GloryDisplay.ScaledSize.X * 1.1f;
            }


            if (CharacterUnlockersNode != null)
            {
                if (GloryDisplay != null)
                {
                    x += GloryDisplay.Scale.Y * step;
                }

                CharacterUnlockersNode.Position = new Vector3(x, 0, 0);
                x += CharacterUnlockersNode.ScaledSize.X * 1.1f;
            }

            if (VaultUnlockersNode != null)
            {
                if (CharacterUnlockersNode != null)
                {
                    x += CharacterUnlockersNode.Scale.Y * step;
                }

                VaultUnlockersNode.Position = new Vector3(x, 0, 0);
                x += VaultUnlockersNode.ScaledSize.X * 1.1f;
            }

            // The width is the final x, which includes the 10% margin after the last display; the
            // height is the value passed in.
            Size = new Vector2(x, height);
        }

        /// <summary>
        /// Platinum, gold and glory are read from static Player values and formatted with "n0",
        /// which adds group separators and no decimals.
        /// </summary>
        public override void LateUpdate(ClientTime time)
        {
            PlatinumDisplay?.UpdatePlatinum(Player.MyPlatinum.ToString("n0"));
            GoldDisplay?.UpdateGold(Player.MyGold.ToString("n0"));
            GloryDisplay?.UpdateGlory(Player.MyGlory.ToString("n0"));
            // Unlock counts come from the world's current player instance, so they refresh only
            // while one exists; otherwise the unlockers keep their last text.
            if (World.Shared.Player != null)
            {
                Player player = World.Shared.Player;
                CharacterUnlockersNode?.UpdateCharcterUnlockers(player.CharacterUnlocks.ToString());
                VaultUnlockersNode?.UpdateVaultUnlockers(player.VaultUnlocks.ToString());
            }
            // Position
            float x = 0, step = 40f;
            if (PlatinumDisplay != null)
            {
                PlatinumDisplay.Position = new Vector3(x, 0, 0);
                x += PlatinumDisplay.ScaledSize.X * 1.1f;
            }

            if (GoldDisplay != null)
            {
                if (PlatinumDisplay != null)
                {
                    x += PlatinumDisplay.Scale.Y * step;
                }

                GoldDisplay.Position = new Vector3(x, 0, 0);
                x += GoldDisplay.ScaledSize.X * 1.1f;
            }

            if (GloryDisplay != null)
            {
                if (GoldDisplay != null)
                {
                    x += GoldDisplay.Scale.Y * step;
                }

                GloryDisplay.Position = new Vector3(x, 0, 0);
                x += GloryDisplay.ScaledSize.X * 1.1f;
            }

            if (CharacterUnlockersNode != null)
            {
                if (GloryDisplay != null)
                {
                    x += GloryDisplay.Scale.Y * step;
                }

                CharacterUnlockersNode.Position = new Vector3(x, 0, 0);
                x += CharacterUnlockersNode.ScaledSize.X * 1.1f;
            }

            if (VaultUnlockersNode != null)
            {
                if (CharacterUnlockersNode != null)
                {
                    x += CharacterUnlockersNode.Scale.Y * step;
                }

                VaultUnlockersNode.Position = new Vector3(x, 0, 0);
                x += VaultUnlockersNode.ScaledSize.X * 1.1f;
            }

            // Only the width is recomputed; the height keeps the value set in the constructor.
            Size = new Vector2(x, Size.Y);
        }
    }
}
