/*
 * Draws a horizontal meter from stacked sprite children: a background, a trailing "white" bar, the
 * value bar and a frame. The two bars are cropped from the right so that their width shows Value
 * as a fraction of MaxValue. SetValue sets the value bar's crop at once and may swap in a hit
 * sprite. LateUpdate later restores the normal sprite and, after a short delay, drains the white
 * bar down to the value bar so lost value fades out. Optional labels sit on their own layers, and
 * a non-null Follow makes SetPosition place the bar at that entity.
 */
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using System;
using System.Runtime.CompilerServices;

namespace FensaLia.Darza.Game.UI.Desktop
{
    public class StatBar : Node
    {
        /// <summary>
        /// Seconds the hit sprite stays on the value bar after Hit; LateUpdate counts hitTime down
        /// from this.
        /// </summary>
        public const float Hit_Time = 0.2f;
        /// <summary>
        /// Seconds after a Hit before the white bar starts draining toward the value bar.
        /// </summary>
        public const float Deplete_Time = 0.2f;
        /// <summary>
        /// Set by Hit and cleared by LateUpdate once hitTime has run out, which is also when
        /// barSprite is put back.
        /// </summary>
        bool hit = false;
        private float hitTime = Hit_Time;
        private float depleteTime = Deplete_Time;
        /// <summary>
        /// Set when SetValue reaches MaxValue, so the full-bar flash fires once; LateUpdate clears
        /// it when the flash ends.
        /// </summary>
        private bool maxedFlash = false;
        /// <summary>
        /// Chosen in the constructor; SetCoords reads it to decide whether the background is
        /// rebuilt as an outlined ItemObject inside gol or as a plain SpriteNode.
        /// </summary>
        public bool Glow;
        public Color GlowColor;
        /// <summary>
        /// When non-null, SetPosition anchors the bar to this entity's position instead of using
        /// the normal node transform.
        /// </summary>
        public Entity Follow;
        public int MaxValue;
        public int Value;
        private Node background;
        private SpriteNode whiteBar;
        private SpriteNode bar;
        private SpriteNode frame;
        /// <summary>
        /// Normal value-bar sprite; Hit swaps the bar to barHitSprite and LateUpdate swaps it back
        /// to this one.
        /// </summary>
        private Sprite barSprite;
        private Sprite barHitSprite;
        /// <summary>
        /// Only created in glow mode, where it holds the outlined background.
        /// </summary>
        private GameObjectLayer gol;
        private GameObjectLayer textGol;
        private GameObjectLayer actionGol;
        private LabelNode healthText;
        private LabelNode actionText;
        /// <summary>
        /// Each Rectangle is a region of the shared UI texture. Children are added in the order
        /// background (or its glow layer), whiteBar, bar, frame. With AddOrder sorting, that order
        /// is the draw order: the frame is on top, and the white bar shows only where the value bar
        /// is cropped away.
        /// </summary>
        public StatBar(Rectangle backgroundCoords, Rectangle barCoords, Rectangle barHitCoords, Rectangle whiteBarCoords, Rectangle frameCoords, bool glow = false)
        {
            SampleState = SampleStates.Point;
            barSprite = new Sprite(barCoords, TextureManager.LocalTextures.UI);
            barHitSprite = new Sprite(barHitCoords, TextureManager.LocalTextures.UI);
            if (glow)
            {
                Glow = true;
                gol = new GameObjectLayer();
                background = new ItemObject(new Sprite(backgroundCoords, TextureManager.LocalTextures.UI));
                background.SampleState = SampleStates.Point;
                ((ItemObject)background).GlowColor = GlowColor;
                ((ItemObject)background).AlphaOutline = true;
                AddChild(gol);
                gol.AddChild(background);
            }
            else
            {
                background = new SpriteNode(TextureManager.LocalTextures.UI, backgroundCoords);
                background.SampleState = SampleStates.Point;
                AddChild(background);
            }
            whiteBar = new SpriteNode(TextureManager.LocalTextures.UI, whiteBarCoords);
            whiteBar.SampleState = SampleStates.Point;
            // With right-side cropping, CropData.Percent is the visible fraction measured from the
            // left edge, so 0.5 shows the left half.
            whiteBar.SpriteData.CropData.Direction = Graphics.Data.CropDirection.Right;

            bar = new SpriteNode(barSprite);
            bar.SampleState = SampleStates.Point;
            bar.SpriteData.CropData.Direction = Graphics.Data.CropDirection.Right;

            frame = new SpriteNode(TextureManager.LocalTextures.UI, frameCoords);
            frame.SampleState = SampleStates.Point;
            SortFunction = SortFunction.AddOrder;

            // The node's layout size is taken from the background sprite.
            Size = background.Size;

            AddChild(whiteBar);
            AddChild(bar);
            AddChild(frame);
        }
        /// <summary>
        /// Sets or replaces the main label. Empty text with an existing layer keeps the current
        /// label text. remove=true drops the old layer and builds a fresh layer and label, and
        /// SetCoords relies on this to re-add the text after the new sprites. The label height is
        /// fixed at 0.8 aspect rather than taken from size.
        /// </summary>
        public void AddText(string text, float size, bool remove = false)
        {
            if (textGol != null)
            {
                if (String.IsNullOrEmpty(text))
                {
                    // Carries the old text into a rebuild; this is null when no label exists yet.
                    text = healthText?.Text;
                }
				if (remove == true)
				{
					// Dropping the old layer lets the new one be added last, after the frame, so
					// the text draws on top.
					RemoveChild(textGol);
				}
			}

			// A new text layer is added on first use or when remove is set, given non-empty text,
			// and text is attached to the newest one.
			if (!String.IsNullOrEmpty(text) && (textGol == null || remove == true))
            {
                textGol = new GameObjectLayer();
                AddChild(textGol);
            }
            // If text was empty and no layer ever existed, nothing is created here.
            if (textGol!=null)
            {
                if (healthText == null || remove == true)
                {
                    if (healthText != null)
                    {
                        // Detaches the old label from its former layer before a new one replaces
                        // it.
                        healthText.RemoveFromParent();
                    }
                    healthText = new LabelNode();
                    healthText.Font = GameFont.Jaunt32;
                    healthText.ScaleAspectHeight(0.8f);
                    healthText.SampleState = SampleStates.Point;
                    healthText.ForceGameObjectDraw = true;
                    healthText.Text = text;
                    healthText.Position = new Vector3(0f, -4f, 0f);
                    textGol.AddChild(healthText);
                }
                else
                {
                    healthText.Text = text;
                }
            }
        }
        /// <summary>
        /// Follows the same pattern as AddText, but for a second label. Its layer is anchored at
        /// (0,1) of the bar and the label is placed at a fixed offset with origin (0,0). Here size
        /// does set the label's aspect height.
        /// </summary>
        public void AddActionText(string text, float size, bool remove = false)
        {
            if (actionGol != null)
            {
                if (String.IsNullOrEmpty(text))
                {
                    text = actionText.Text;
                }
				if (remove == true)
				{
					RemoveChild(actionGol);
				}
			}

			if (!String.IsNullOrEmpty(text) && (actionGol == null || remove == true))
            {
                actionGol = new GameObjectLayer();
                actionGol.ParentAnchor = new Vector2(0f, 1f);
                AddChild(actionGol);
            }
            if (actionGol != null)
            {
                if (actionText == null || remove == true)
                {
                    if (actionText != null)
                    {
                        actionText.RemoveFromParent();
                    }
                    actionText = new LabelNode();
                    actionText.Font = GameFont.Jaunt32;
                    actionText.ScaleAspectHeight(size);
                    actionText.SampleState = SampleStates.Point;
                    actionText.ForceGameObjectDraw = true;
                    actionText.Text = text;
                    actionText.Position = new Vector3(2.5f, -3.25f, 0f);
                    actionText.Origin = new Vector2(0f, 0f);
                    actionGol.AddChild(actionText);
                }
                else
                {
                    actionText.Text = text;
                }
            }
        }
        /// <summary>
        /// Replaces every sprite region while keeping the current fill. The crop percents of both
        /// bars are read before the nodes are replaced and are written onto the new ones. Children
        /// are re-added in background, whiteBar, bar, frame order. AddText(null, -1, true) then
        /// rebuilds the text layer so it sorts after the frame.
        /// </summary>
        public void SetCoords(Rectangle backgroundCoords, Rectangle barCoords, Rectangle barHitCoords, Rectangle whiteBarCoords, Rectangle frameCoords)
        {
            RemoveChild(background);
            RemoveChild(whiteBar);
            RemoveChild(bar);
            RemoveChild(frame);
            barSprite = new Sprite(barCoords, TextureManager.LocalTextures.UI);
            barHitSprite = new Sprite(barHitCoords, TextureManager.LocalTextures.UI);
            // Saved so that changing sprites does not reset the bar to full or empty.
            var wb = whiteBar.SpriteData.CropData.Percent;
            var b = bar.SpriteData.CropData.Percent;
            if (Glow)
            {
                gol.RemoveChild(background);
                background = new ItemObject(new Sprite(backgroundCoords, TextureManager.LocalTextures.UI));
                background.SampleState = SampleStates.Point;
                ((ItemObject)background).GlowColor = GlowColor;
                ((ItemObject)background).AlphaOutline = true;
                gol.AddChild(background);
            }
            else
            {
                RemoveChild(background);
                background = new SpriteNode(TextureManager.LocalTextures.UI, backgroundCoords);
                background.SampleState = SampleStates.Point;
                AddChild(background);
            }
            whiteBar = new SpriteNode(TextureManager.LocalTextures.UI, whiteBarCoords);
            whiteBar.SampleState = SampleStates.Point;
            whiteBar.SpriteData.CropData.Direction = Graphics.Data.CropDirection.Right;
            whiteBar.SpriteData.CropData.Percent = wb;

            bar = new SpriteNode(barSprite);
            bar.SampleState = SampleStates.Point;
            bar.SpriteData.CropData.Direction = Graphics.Data.CropDirection.Right;
            bar.SpriteData.CropData.Percent = b;

            frame = new SpriteNode(TextureManager.LocalTextures.UI, frameCoords);
            frame.SampleState = SampleStates.Point;

            AddChild(background);
            AddChild(whiteBar);
            AddChild(bar);
            AddChild(frame);
            AddText(null, -1f, true);
        }
        /// <summary>
        /// Only acts in glow mode, where background is an ItemObject. It also stores the color in
        /// GlowColor, which SetCoords applies when it rebuilds the background.
        /// </summary>
        public void SetGlowColor(Color color)
        {
            if (background is ItemObject)
            {
                ((ItemObject)background).GlowColor = color;
                ((ItemObject)background).AlphaOutline = true;
                GlowColor = color;
            }
        }
        /// <summary>
        /// Restores a full 100/100 meter with a full white bar. Setting Alpha to 0 also makes
        /// LateUpdate return early, freezing its timers until the bar is shown again.
        /// </summary>
        public void Reset()
        {
            MaxValue = 100;
            Value = 100;
            Alpha = 0f;
            whiteBar.SpriteData.CropData.Percent = 1f;
        }
        /// <summary>
        /// The ratio is value/maxValue in float; for example, 30/120 gives 0.25, which shows the
        /// left quarter. A first set after construction (oldMax 0) flashes unless the bar is full.
        /// A rise above the white bar pulls the white bar up. A drop, or newly reaching MaxValue,
        /// triggers Hit.
        /// </summary>
        public void SetValue(int maxValue, int value)
        {
            int oldMax = MaxValue;
            // Positive when the value fell; for example, 80 to 50 gives 30, which triggers Hit
            // below.
            int valueChange = Value - value;
            float valueRatio = (float)value/maxValue;
            MaxValue = maxValue;
            Value = value;
            if (oldMax == 0 && valueRatio != 1f)
            {
                Hit();
            }
            else if (valueRatio > whiteBar.SpriteData.CropData.Percent)
            {
                // The white bar never jumps above 0.92. For example, a ratio of 0.5 over a white
                // bar at 0.3 sets it to 0.5, and a ratio of 1.0 sets it to 0.92.
                whiteBar.SpriteData.CropData.Percent = MathF.Min(0.92f, valueRatio);
            }
            bar.SpriteData.CropData.Percent = valueRatio;
            // Reaching max flashes only while maxedFlash is false, so repeated full values do not
            // keep re-triggering the flash.
            if (valueChange > 0 || (MaxValue == Value && maxedFlash == false))
            {
                if (MaxValue == Value)
                {
                    maxedFlash = true;
                }
                Hit();
            }
        }
        /// <summary>
        /// Restarts both timers and shows the hit sprite. A second call during a flash extends the
        /// flash rather than stacking it.
        /// </summary>
        private void Hit()
        {
            hit = true;
            hitTime = Hit_Time;
            depleteTime = Deplete_Time;
            bar.SetSprite(barHitSprite);
        }
        /// <summary>
        /// With Follow set, the entity position is rotated by the parent's sin/cos, scaled, and
        /// added to the parent position, with Z fixed at -0.25. Children then receive sin 0 and cos
        /// 1, so the bar itself stays unrotated. Without Follow, the base transform applies.
        /// </summary>
        public override void SetPosition(Vector3 position, float rotation, float rotateSin, float rotateCos, Vector3 scale)
        {
            if (Follow != null)
            {
                Vector3 followPos = Follow.Position;
                followPos.Z = -.25f;
                if (Follow is Character && !(Follow is Player))
                {
                    followPos.Z = -.25f;
                }
                ExactPosition = position + RotateXYOrigin(followPos, rotateSin, rotateCos) * scale;
                // Children inherit this combined scale so the bar scales with its parent and with
                // its own Scale.
                _exactScale = scale * Scale;
                var count = _children.Count;
                for (int i = 0; i < count; i++)
                {
                    _children[i].SetPosition(ExactPosition, 0f, 0f, 1f, _exactScale);
                }
            }
            else
            {
                base.SetPosition(position, rotation, rotateSin, rotateCos, scale);
            }
        }
        /// <summary>
        /// Returns early while Alpha is 0, so hidden bars keep their timers frozen. The flash ends
        /// on the first frame after hitTime reaches 0. The drain starts once depleteTime has
        /// expired.
        /// </summary>
        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);
            if (Alpha==0f)
            {
                return;
            }
            if (hit)
            {
                if (hitTime>0)
                {
                    hitTime -= time.ElapsedSec;
                }
                else
                {
                    bar.SetSprite(barSprite);
                    hit = false;
                    maxedFlash = false;
                }
            }
            if (depleteTime > 0f)
            {
                depleteTime -= time.ElapsedSec;
            }
            else
            {
                // Drains 2 per second, so a full width takes half a second, but never below the
                // value bar. For example, white 0.8 and bar 0.5 with 0.1 s elapsed gives 0.6;
                // later frames clamp at 0.5.
                float wb = whiteBar.SpriteData.CropData.Percent - (time.ElapsedSec * 2f);
                if (wb < bar.SpriteData.CropData.Percent)
                {
                    wb = bar.SpriteData.CropData.Percent;
                }
                whiteBar.SpriteData.CropData.Percent = wb;
            }
        }
    }
}
