/*
 * Shows a brief "challenge complete" banner: the challenge name above a row of tier shields.
 * Earned lower tiers are shown with their tier sprite and the rest with the tier-0 sprite. The
 * newly reached tier gets its own shield, which starts far below, waits, then eases up into place
 * over its slot. The whole layer fades in, holds, fades out and removes itself. It scales from the
 * screen height, both on creation and on each resize.
 */
namespace FensaLia.Darza.Game.UI
{
    using Data;
    using Graphics;
    using Nodes;
    using Nodes.Actions;
    using FensaLia;
    using FensaLia.Darza.Game.Objects;
    using JalbeVia.Data;
    using JalbeVia.Structures;
    using Microsoft.Xna.Framework;

    public class ChallengeCompleteDisplay : GameObjectLayer
    {
        private const float Scene_Scale = 0.35f;

        private readonly LabelNode _title;
        private readonly ItemObject[] _shields;
        private readonly ChallengeData _challengeData;
        private float _height;

        public ChallengeCompleteDisplay(Vector2 screenSize, ChallengeInfo info)
        {
            // Base height for shield sizing: with a 1000-pixel-tall screen this is 350, and
            // CreateShield makes each shield 56 tall.
            this._height = screenSize.Y * Scene_Scale;
            this._challengeData = DataManager.Data.Challenges[info.Id];
            // Slots 0 to 2 hold the row shields, and slot 3 holds the animated shield for the
            // newly reached tier.
            this._shields = new ItemObject[4];

            _title = new LabelNode()
            {
                Font = GameFont.Jaunt,
                Text = _challengeData.Name
            };
            this.AddChild(_title);

            Node shieldNode = new Node();
            this.AddChild(shieldNode);

            for (int i = 0; i < _challengeData.Tiers; i++)
            {
                // Only tiers below the current one count as already shown; for Tier 2 of 3, slot 0
                // shows tier 1 and slots 1 and 2 show tier 0.
                bool show = info.Tier > (i + 1);
                var shield = CreateShield(show ? i + 1 : 0);
                shield.SampleState = SampleStates.Point;
                shield.Origin = new Vector2(0, 0.5f);
                shield.ParentAnchor = new Vector2(0, 0.5f);
                // Shields are spaced by their own width plus 25, so slot i starts at i times that
                // step.
                shield.Position.X = (shield.ScaledSize.X + 25) * i;
                shieldNode.AddChild(shield);
                _shields[i] = shield;

                // The slot for the tier just reached gets a second shield layered over it.
                if (i == info.Tier - 1)
                {
                    var newShield = CreateShield(info.Tier);
                    newShield.SampleState = SampleStates.Point;
                    // Starting at twice the screen height puts the new shield well off the visible
                    // row before it moves.
                    newShield.Position.Y = screenSize.Y * 2;
                    newShield.Origin = new Vector2(0, 0.5f);
                    newShield.ParentAnchor = new Vector2(0, 0.5f);
                    newShield.Position.X = (newShield.ScaledSize.X + 25) * i;
                    shieldNode.AddChild(newShield);
                    _shields[3] = newShield;

                    // The shield waits 0.4 s, then eases for 0.6 s to the placeholder's Y, lining
                    // up over it.
                    newShield.RunAction(NodeAction.Sequence(
                        NodeAction.Wait(0.4f),
                        NodeAction.MoveYTo(shield.Position.Y, StepModifier.Ease, 0.6f),
                        NodeAction.RunAction(() =>
                        {
                            this.RemoveChild(shield);
                        })));
                }
            }

            // Width covers every tier step minus the trailing 25 gap; two shields 56 wide give 81
            // × 2 − 25 = 137.
            shieldNode.Size = new Vector2((_shields[0].ScaledSize.X + 25) * _challengeData.Tiers - 25, _shields[0].ScaledSize.Y);
            // The shield row sits below the title, moved down by the title's height plus 10.
            shieldNode.Position = new Vector3(0, -_title.ScaledSize.Y - 10, 0);

            // The banner is visible for about 2.6 s in total (0.2 s fade in, 2 s hold, 0.4 s fade
            // out) and then detaches from its parent.
            this.RunAction(NodeAction.Sequence(
                NodeAction.FadeIn(0.2f, StepModifier.Ease, 1f),
                NodeAction.Wait(2.0f),
                NodeAction.FadeOut(0.4f, StepModifier.Ease, 1f),
                NodeAction.RemoveFromParent()
                ));

            this.Scale = GameUI.GetUiScale(screenSize.Y) * 1.3f;
        }

        public override void SceneResized(int width, int height)
        {
            base.SceneResized(width, height);

            // Applies the same 1.3 × UI scale as the constructor, so the banner keeps its size
            // relative to the new screen height.
            this.Scale = GameUI.GetUiScale(height) * 1.3f;
        }

        private ItemObject CreateShield(int tier)
        {
            var sprite = new ItemObject(TextureManager.GetShieldTier(tier))
            {
                AlphaOutline = true
            };
            // Shields are 16% of the base height, with alpha outlining turned on.
            sprite.ScaleAspectHeight(this._height * 0.16f);
            return sprite;
        }
    }
}
