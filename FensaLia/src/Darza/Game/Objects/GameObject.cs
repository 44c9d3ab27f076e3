/*
 * Client-side base object for things shown in the game world: it builds sprite animations and
 * lights from a GameObjectData, applies server stat updates, and draws itself with flashing,
 * rainbow glow, hats, labels and shadows. Create maps the data's class name to a subclass by
 * reflection, takes six classes from pools and initialises them with Set; RemovedFromWorld calls
 * Reset on pooled objects, and Initialized lets that reset run only once per Set. Each frame
 * Update advances flashing, animation and movement extrapolated from the last Point stat.
 * LateUpdate then moves attached effects, hats and label text and steps the rainbow colours, and
 * Draw projects the current frame with height and crop. Shadows, labels, chat boxes and particle
 * effects go into layers of World, which AddedToWorld assigns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JalbeVia.Data;
using JalbeVia.Geometry;
using JalbeVia.Structures;
using JalbeVia.Tools;
using FensaLia.Data;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Components;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.Objects.Map;
using FensaLia.Darza.Game.Objects.Map.Activatable;
using FensaLia.Darza.Game.ParticleSystems;
using FensaLia.Darza.Game.ParticleSystems.Effects;
using FensaLia.Darza.Game.UI;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using WelleMex.Packets;
using WelleMex.Packets.Stats;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FensaLia.Darza.Scenes;
using PoolSharp;
using Color = Microsoft.Xna.Framework.Color;

namespace FensaLia.Darza.Game.Objects
{
    public class GameObject : Node
    {
        /// <summary>
        /// Duration used for the container preview fade in and fade out; the _flashTime countdown
        /// further down is a separate value.
        /// </summary>
        protected const float FlashTime = 0.08f;

        /// <summary>
        /// Parallel to Rainbow_Colors_Names: the same index picks a colour and its name, and
        /// LateUpdate steps through both together, wrapping after the sixth entry.
        /// </summary>
        private static readonly Color[] Rainbow_Colors =
        {
            Color.Red,
            Color.Magenta,
            Color.Blue,
            Color.Turquoise,
            Color.Green,
            Color.Yellow
        };

        private static readonly string[] Rainbow_Colors_Names =
        {
            "Red",
            "Magenta",
            "Blue",
            "Turquoise",
            "Green",
            "Yellow"
        };

        public bool AlphaOutline;
        public int AnimationIndex;
        public Animation[] Animations;
        public float BottomCrop;
        public ChatBox ChatBox;
        public ContainerPreview ContainerPreview;
        /// <summary>
        /// Last blended rainbow colour written by LateUpdate; it is also copied to the main hat's
        /// glow.
        /// </summary>
        public Color CurrentRainbow = Color.Black;
        private Color _currentRainbowColor;
        public GameObjectData Data;
        public bool FromSelector;
        public bool FromEditor;
        public bool FromPool;
        public int GameId;
        public ItemObject Hat;
        public ItemObject FrontHat;
        public ItemObject BehindHat;
        private float _hatOffSetX;
        private float _hatOffSetY;
        public bool Initialized;
        public bool InSight;
        public Node Label;
        /// <summary>
        /// Builds a new GamePoint from the X and Y of Position on each read; Z is dropped.
        /// </summary>
        public GamePoint GamePoint => new GamePoint(Position.X, Position.Y);
        /// <summary>
        /// Indexes Animations with AnimationIndex and has no null check, so Animations must be set
        /// before this is read.
        /// </summary>
        public Animation CurrentAnimation => Animations[AnimationIndex];
        private Color _flashColor;
        private bool _flashEnabled;

        private bool _hallucinating;

        /// <summary>
        /// Any colour with a nonzero packed value turns flashing on; Color.Transparent, packed 0,
        /// turns it off, which is how Reset and an AccessoryColor stat of 0 stop the flash.
        /// </summary>
        public Color FlashColor
        {
            get => _flashColor;
            set
            {
                _flashColor = value;
                _flashEnabled = _flashColor.PackedValue != 0;
            }
        }

        public string Tag;
        public bool Hovered;
        /// <summary>
        /// Starting at -1 makes the first Update of a flash wrap it to 1, so each flash begins a
        /// full one-second cycle.
        /// </summary>
        private float flashDuration = -1;
        private DateTime colorChangeTime = DateTime.Now;
        private string currentColor = Rainbow_Colors_Names[0];
        /// <summary>
        /// Seconds of white hit flash left; LateUpdate counts it down and Draw draws white while it
        /// is above zero.
        /// </summary>
        protected float _flashTime;
        private Color nextRainbowColor;
        /// <summary>
        /// Added in UpdateHatDirection on top of the offsets passed to the SetHat methods.
        /// </summary>
        protected float _hatOffset;
        protected float _hatOffsetX;
        protected Vector3 _lastMoveVector;
        protected Vector3 _lastPos;
        /// <summary>
        /// _moveVector is a velocity in position units per second set by UpdatePosition; Update
        /// extrapolates from _moveOrigin with it.
        /// </summary>
        protected float _moveDelay = 0.1f;
        protected Vector3 _moveVector;

        /// <summary>
        /// Hold the real animation set and index while hallucinating, so ToggleHallucinating(false)
        /// can put them back.
        /// </summary>
        private Animation[] _normAnimations;
        private int _normalIndex;
        private float _offsetRotation;
        public bool OnlyRenderInSight;
        private double _previousTime;
        private bool _rainbowGlow;
        private int _rainbowIndex;
        private Node _currentSkinEffect;
        /// <summary>
        /// Assigning detaches the previous effect and adds a non-null one to
        /// World.TopParticleLayer, so World must be set first; LateUpdate keeps it at Position and
        /// Draw hides it out of sight.
        /// </summary>
        public Node CurrentSkinEffect
        {
            get => _currentSkinEffect;
            set
            {
                _currentSkinEffect?.RemoveFromParent();
                _currentSkinEffect = value;
                if (value != null)
                    World.TopParticleLayer.AddChild(value);
            }
        }
        
        private Node _currentHatEffect;

        /// <summary>
        /// Same attach and detach rules as CurrentSkinEffect; SetHatEffect assigns a particle
        /// system here.
        /// </summary>
        public Node CurrentHatEffect
        {
            get => _currentHatEffect;
            set
            {
                _currentHatEffect?.RemoveFromParent();
                _currentHatEffect = value;
                if (value != null)
                    World.TopParticleLayer.AddChild(value);
            }
        }

        public Shadow Shadow;
        public bool UseParentAnchor;
        /// <summary>
        /// Assigned at the end of AddedToWorld and cleared in RemovedFromWorld; ShowChatBox, label
        /// placement, movement extrapolation and the sight test are skipped while it is null.
        /// </summary>
        public World World;
        protected Vector3 _moveOrigin;
        protected Vector3 _targetPosition;
        /// <summary>
        /// Extra height added to Data.Z when Draw lifts the sprite; taken once from the first
        /// Height stat or tweened by SetZHeight.
        /// </summary>
        public float BehaviorZHeight;
        public Color GlowColor = Color.Black;
        /// <summary>
        /// Accessory masks from AccessoryMask stats, passed to the renderer; -1 is the value Reset
        /// restores.
        /// </summary>
        public int Mask1 = -1;
        public int Mask2 = -1;
        /// <summary>
        /// ObjSize takes the final size from SetSize at once, even while Size is still tweening
        /// towards it; Radius follows as a quarter of it.
        /// </summary>
        public float ObjSize = 1;
        public float Radius = 0.25f;
        /// <summary>
        /// Countdown in seconds to the next rainbow colour step; its fractional part also drives
        /// the blend between the current and next colour.
        /// </summary>
        private float _time = 1;
        /// <summary>
        /// Server tick of the last Point stat; Update compares it with World.LastUpdateId to end
        /// extrapolation once the world has moved past that tick.
        /// </summary>
        protected int _lastMoveTick = -1;
        protected int _lastMoveTime = -1;
        protected int _lastX = -1;
        protected int _lastY = -1;
        protected bool _stopping = true;
        private static readonly Type _baseType = typeof(GameObject);
        /// <summary>
        /// Filled on the first Create call; maps each GameObject subclass's simple name to its
        /// type.
        /// </summary>
        private static Dictionary<string, Type> _types;
        /// <summary>
        /// Effects that currently involve this object; Reset detaches each of them and clears the
        /// lists so a reused object carries none over.
        /// </summary>
        public List<AOEWarningEffect> AOEWarningEffects = new List<AOEWarningEffect>();
        private Dictionary<string, TetherEffect> _tethers = new Dictionary<string, TetherEffect>();
        /// <summary>
        /// When non-empty, Draw tints with the first entry instead of Color or the white hit flash.
        /// </summary>
        public List<Color> ColorOverrides = new List<Color>();
        public List<EnragedEffect> EnragedEffects = new List<EnragedEffect>();
        public List<BlessedEffect> BlessedEffects = new List<BlessedEffect>();

        /// <summary>
        /// Parameterless construction marks the object as pooled, so RemovedFromWorld resets it; it
        /// stays uninitialised until Set is called.
        /// </summary>
        public GameObject()
        {
            FromPool = true;
        }


        /// <summary>
        /// Objects built this way, as Create does through Activator, keep FromPool false and are
        /// not reset when removed from the world.
        /// </summary>
        public GameObject(GameObjectData data)
        {
            Set(data);
        }


        /// <summary>
        /// Subclasses return false to skip creating a Shadow in AddedToWorld.
        /// </summary>
        protected virtual bool HasShadow => true;

        /// <summary>
        /// Loads animations first so the final block can reset animation 0, then sets the size,
        /// which also resizes any existing shadow and updates Radius, then adds one light per
        /// LightDesc placed at its X, Y, Z and sharing this object's Origin.
        /// </summary>
        public virtual void Set(GameObjectData data)
        {
            Data = data;
            LoadSprites(data);
            SetSize((float)data.GetSize());
            foreach (LightDesc desc in data.Lights)
            {
                // Projectiles get no lights even when their data lists some.
                if (!(this is Projectile))
                {
                    var light = LightNode.FromData(GameData.Shared.LightIds[desc.Id]);
                    light.Position = new Vector3(desc.X, desc.Y,
                        desc.Z);
                    light.Origin = Origin;
                    AddLight(light);
                }
            }

            // Each initialisation starts on animation 0 in the Attack state from its first frame.
            if (Animations != null)
            {
                AnimationIndex = 0;
                CurrentAnimation.State = AnimationState.Attack;
                CurrentAnimation.Reset();
            }

            SampleState = SampleStates.Point;
            // Lets the next Reset run; a second Reset before another Set returns at once.
            Initialized = true;
        }


        /// <summary>
        /// Returns the object to a blank state for reuse: detaches every node it placed (label,
        /// shadow, hats, children, tethers, warnings), clears colour, mask, height and effect
        /// state, and restores default size, position and scale.
        /// </summary>
        public virtual void Reset()
        {
            if (Initialized == false)
                return;

            Initialized = false;

            // Hallucination is undone first so the animation reset further down works on the
            // object's own animations.
            ToggleHallucinating(false);

            Label?.RemoveFromParent();
            Label = null;

            Shadow?.RemoveFromParent();
            Shadow = null;

            Color = Color.White;
            // Transparent has packed value 0, so this setter call already turns flashing off;
            // flashDuration -1 makes the next flash start a fresh cycle.
            FlashColor = Color.Transparent;
            flashDuration = -1;
            _flashEnabled = false;

            Hat?.RemoveFromParent();
            BehindHat?.RemoveFromParent();
            FrontHat?.RemoveFromParent();

            Mask1 = -1;
            Mask2 = -1;

            BehaviorZHeight = 0;

            RemoveFromParent();
            RemoveAllChildren();

            ClearTethers();

            // Also brings ObjSize back to 1 and Radius to 0.25; it returns early when Size.X is
            // already 1.
            SetSize(1.0f);

            Parent = null;
            Position = Vector3.Zero;
            Size = Vector2.One;
            Scale = Vector3.One;

            if (Animations != null)
            {
                AnimationIndex = 0;
                CurrentAnimation.State = AnimationState.Attack;
                CurrentAnimation?.Reset();
            }

            foreach (AOEWarningEffect effect in AOEWarningEffects)
                effect.RemoveFromParent();
            AOEWarningEffects.Clear();

            ColorOverrides.Clear();

            // Each enraged or blessed effect drops this object before the lists are cleared, so no
            // effect keeps a reference to the reused instance.
            foreach (EnragedEffect effect in EnragedEffects)
                effect.RemoveAffectedObject(this);
            EnragedEffects.Clear();

            foreach (BlessedEffect effect in BlessedEffects)
                effect.RemoveAffectedObject(this);
            BlessedEffects.Clear();
        }


        /// <summary>
        /// Starts the rainbow glow; making the current and next colours differ is what lets
        /// LateUpdate pass its early return, since both start as the default colour and are equal.
        /// </summary>
        public void Rainbow()
        {
            _rainbowGlow = true;
            _currentRainbowColor = Rainbow_Colors[0];
            nextRainbowColor = Rainbow_Colors[1];
        }

        /// <summary>
        /// Builds one Animation per texture entry of data.File, or a single Animation from the data
        /// alone when there are none. The array is replaced, not extended, so AnimationIndex must
        /// stay within the new length.
        /// </summary>
        public virtual void LoadSprites(GameObjectData data)
        {
            if (data.Textures.Length > 0)
            {
                Animations = new Animation[data.Textures.Length];
                for (int i = 0; i < Animations.Length; i++)
                {
                    Animations[i] = new Animation(data.File, data.Textures[i], data);
                }
            }
            else
            {
                Animations = new[] { new Animation(data) };
            }
        }


        /// <summary>
        /// Calling with the current state does nothing, so a second enable cannot overwrite the
        /// saved animations with the hallucination ones.
        /// </summary>
        public void ToggleHallucinating(bool enabled)
        {
            if (_hallucinating == enabled)
                return;

            if (!enabled)
            {
                Animations = _normAnimations;
                AnimationIndex = _normalIndex;
                _normAnimations = null;
                _normalIndex = 0;
            }
            else
            {
                // The real animation set and index are stashed before LoadSprites replaces
                // Animations with a random entry of the hallucination list.
                _normAnimations = Animations;
                _normalIndex = AnimationIndex;
                AnimationIndex = 0;
                
                LoadSprites(DataManager.Data.Hallucinating[dRandom.Next(DataManager.Data.Hallucinating.Length)]);
            }

            _hallucinating = enabled;
        }

        /// <summary>
        /// A quarter of the object size, e.g. ObjSize 2 gives a Radius of 0.5; subclasses may
        /// override it.
        /// </summary>
        protected virtual void UpdateRadius()
        {
            Radius = ObjSize * 0.25f;
        }


        /// <summary>
        /// Sizes equal to Size.X within Float_Tolerance are ignored, so repeated Size stats do
        /// nothing. Without animation Size jumps at once; with it, a 0.2 linear tween sets Size on
        /// each step. In both paths the shadow is 0.75 of the size, e.g. size 2 gives a 1.5 by 1.5
        /// shadow, while ObjSize and Radius take the final value at once.
        /// </summary>
        protected virtual void SetSize(float size, bool animation = false)
        {
            if (Math.Abs(Size.X - size) < Float_Tolerance)
                return;

            if (animation == false)
            {
                Size = new Vector2(size, size);
                if (Shadow != null)
                    Shadow.Size = new Vector2(size / 2, size / 2) * 1.5f;
            }
            else
            {
                RunAction(NodeAction.AnimateValue(Size.X, size, StepModifier.Linear, 0.2f, value =>
                {
                    Size = new Vector2(value, value);
                    if (Shadow != null)
                        Shadow.Size = new Vector2(value / 2, value / 2) * 1.5f;
                }));
            }

            ObjSize = size;

            UpdateRadius();
        }


        /// <summary>
        /// Keeps one chat box per object: an earlier one is removed before the new one goes into
        /// World.ChatBoxLayer; nothing shows outside a world or when chat boxes are off in Prefs.
        /// </summary>
        public void ShowChatBox(string text)
        {
            if (World == null)
                return;

            if (Prefs.draw_chat_box == false)
                return;

            if (ChatBox != null)
                ChatBox.RemoveFromParent();

            ChatBox = new ChatBox(this, text);
            World.ChatBoxLayer.AddChild(ChatBox);
        }


        /// <summary>
        /// Picks the animation for a Direction stat. While hallucinating, the index is compared
        /// with and stored only in _normalIndex, so the hallucination sprite keeps index 0 and the
        /// right facing comes back on restore. Null Animations and out-of-range indexes are
        /// ignored; otherwise the new animation restarts and reapplies its own stored direction.
        /// </summary>
        protected void SetAnimation(int index)
        {
            bool guard = index == AnimationIndex;
            if (_hallucinating)
                guard = index == _normalIndex;

            if (Animations == null || index >= Animations.Length || guard)
                return;

            if (_hallucinating)
            {
                _normalIndex = index;
                return;
            }

            AnimationIndex = index;
            CurrentAnimation?.Reset();
            CurrentAnimation?.SetDirection(CurrentAnimation.Direction);
        }


        /// <summary>
        /// Applies one server stat; first marks the initial stat set for this object, which snaps
        /// size and position instead of tweening them and is the only time Height is taken.
        /// </summary>
        public virtual void ProcessStat(Stat stat, bool first, int dt, int tick)
        {
            switch (stat.Type)
            {
                case StatsType.Size:
                    SetSize((float)stat.Value, !first);
                    break;
                case StatsType.Direction:
                    SetAnimation((byte)stat.Value);
                    break;
                case StatsType.Point:
                    UpdatePosition((GamePoint)stat.Value, first, dt, tick);
                    break;
                case StatsType.AccessoryMask:
                    Mask1 = (short)stat.Value;
                    break;
                case StatsType.AccessoryMask2:
                    Mask2 = (short)stat.Value;
                    break;
                case StatsType.AccessoryColor:
                {
                    // The stat arrives as a boxed int and is read as a packed colour; any nonzero
                    // value is forced opaque, while 0 stays fully transparent and so switches
                    // flashing off through FlashColor.
                    uint c = (uint)(int)stat.Value;
                    Color color = new Color(c);
                    if (c != 0)
                        color.A = 255;
                    FlashColor = color;
                    break;
                }
                case StatsType.Height:
                    if (first)
                        BehaviorZHeight = (float)stat.Value;
                    break;
            }
        }

        public virtual void OnSort()
        {
        }

        /// <summary>
        /// Detaches both particle effects and clears them; they must be assigned again later.
        /// </summary>
        public virtual void OnUnsort()
        {
            if (CurrentSkinEffect != null)
            {
                CurrentSkinEffect.RemoveFromParent();
                CurrentSkinEffect = null;
            }

            if (CurrentHatEffect != null)
            {
                CurrentHatEffect.RemoveFromParent();
                CurrentHatEffect = null;
            }
        }

        /// <summary>
        /// On the first update the object, _lastPos and an Entity's LastPosition snap to the point.
        /// Every update then aims at the point from the current drawn Position, so the velocity is
        /// the remaining distance divided by dt in seconds and also absorbs earlier extrapolation
        /// error. _lastMoveTime is the client time Update measures elapsed time from.
        /// </summary>
        public virtual void UpdatePosition(GamePoint point, bool first, int dt, int tick)
        {
            if (first)
            {
                _lastPos = new Vector3(point.X, point.Y, 0);
                Position = new Vector3(point.X, point.Y, Position.Z);
                if (this is Entity e)
                {
                    e.LastPosition = Position;
                }
            }

            _targetPosition = new Vector3(point.X, point.Y, 0);

            _moveOrigin = Position;
            _moveVector = (_targetPosition - _moveOrigin) / (dt / 1000f);

            if (World != null)
                _lastMoveTime = World.LastClientTime;

            _lastMoveTick = tick;
        }


        /// <summary>
        /// Planar distance using X and Y only; height is ignored.
        /// </summary>
        public float Distance(GameObject obj)
        {
            return Vector2.Distance(new Vector2(Position.X, Position.Y),
                new Vector2(obj.Position.X, obj.Position.Y));
        }


        /// <summary>
        /// Placeholders are replaced first. An existing label is reused: a LabelNode gets the new
        /// text, any other node is left as is. A new label is centred, scaled to 0.4 and anchored
        /// at its bottom centre, and goes into the name layer only when a world is set;
        /// AddedToWorld adds it otherwise.
        /// </summary>
        protected void AddLabel(string text)
        {
            text = ProcessLabelString(text);
            if (Label != null)
            {
                if (Label is LabelNode label)
                {
                    label.Text = text;
                }

                return;
            }

            Label = new LabelNode
            {
                Alignment = Alignment.Center,
                Font = GameFont.Jaunt32,
                ScaledParagraphWidth = 500,
                Text = text
            };
            ((LabelNode)Label).ScaleTo(0.4f);
            Label.Origin = new Vector2(0.5f, 1);
            Label.LockRotation = true;
            if (World != null)
                World.NameLayer.AddChild(Label);
        }
        
        /// <summary>
        /// Maps placeholder tokens that may appear in label text to the input options whose bound
        /// key text replaces them.
        /// </summary>
        private static Dictionary<String, InputOptions> StringToInput = new ()
        {
            {"{HotkeyUp}", InputOptions.WalkUp},
            {"{HotkeyDown}", InputOptions.WalkDown},
            {"{HotkeyRight}", InputOptions.WalkRight},
            {"{HotkeyLeft}", InputOptions.WalkLeft},
            {"{HotkeyRotateLeft}", InputOptions.RotateLeft},
            {"{HotkeyRotateRight}", InputOptions.RotateRight},
            {"{HotkeyResetCameraAngle}", InputOptions.ResetCamera},
            {"{HotkeyOffsetCamera}", InputOptions.OffsetCamera},
            {"{HotkeyShowOptions}", InputOptions.ShowOptions},
            {"{HotkeyEscape}", InputOptions.Nexus},
            {"{HotkeyActivateAbility}", InputOptions.UseAbility}
        };

        /// <summary>
        /// Every token is looked up and replaced on each call, even when absent from the text, in
        /// which case Replace leaves the string unchanged.
        /// </summary>
        public String ProcessLabelString(String label)
        {
            foreach (var (old, optionEnum) in StringToInput)
            {
                var option = Prefs.LoadInputOption(optionEnum);
                var data = option.GetData();
                var text = Prefs.GetInputOptionText(data);

                label = label.Replace(old, text);
            }

            return label;
        }

        protected void RemoveLabel()
        {
            Label?.RemoveFromParent();
            Label = null;
        }

        /// <summary>
        /// Builds a fresh shadow in world.ShadowLayer unless the subclass or the data turns shadows
        /// off, detaching any old one first; shadows are half transparent, or fully transparent for
        /// a hidden player character. World is assigned last.
        /// </summary>
        public virtual void AddedToWorld(World world)
        {
            if (HasShadow)
            {
                float alpha = 0.5f;
                if (this is Character c)
                {
                    if (c.PlayerHidden)
                        alpha = 0f;
                }

                Shadow?.RemoveFromParent();
                if (!this.Data.NoShadow)
                {
                    Shadow = new Shadow(this)
                    {
                        Hidden = Hidden || this.Data.NoShadow,
                        Color = Color.Black,
                        Size = new Vector2(ObjSize * 1f, ObjSize * 1f),
                        Alpha = alpha
                    };
                    world.ShadowLayer.AddChild(Shadow);
                }
            }

            if (Label is LabelNode)
            {
                world.NameLayer.AddChild(Label);
            }

            World = world;
        }

        /// <summary>
        /// Detaches the nodes that live in world layers and, for pooled objects only, calls Reset
        /// so the instance is blank again.
        /// </summary>
        public virtual void RemovedFromWorld(World world)
        {
            Shadow?.RemoveFromParent();
            ChatBox?.RemoveFromParent();
            Label?.RemoveFromParent();
            World = null;
            if (FromPool)
                Reset();
        }


        /// <summary>
        /// Places the label at the object's position as soon as it enters a scene, before the first
        /// Update moves it.
        /// </summary>
        protected override void OnAddToScene(Scene scene)
        {
            base.OnAddToScene(scene);

            if (Label is LabelNode)
            {
                Label.Position = Position;
            }
        }

        public override void Update(ClientTime time)
        {
            base.Update(time);

            // Flash cycle worked through: flashDuration counts down from 1 over one second. At
            // 0.75 the fraction is above 0.5 and the blend factor between _flashColor and white is
            // 0.5; at 0.5 the other branch blends white to _flashColor with factor 1; at 0.25 the
            // factor is 0.5 again and it nears 0 as the second ends. Characters also get a glow
            // pulsing between the flash colour and black.
            if (_flashEnabled)
            {
                flashDuration -= time.ElapsedSec;
                if (flashDuration < 0) flashDuration = 1f;

                float flashTest = Math.Abs(flashDuration % 1);
                if (flashTest > 0.5)
                {
                    Color = GameFormats.LerpColor(_flashColor, Color.White, NodeAction.ModifyStep(((flashTest - 0.5f) * 2),
                                                                 StepModifier.Linear));
                    if (this is Character)
                    {
                        GlowColor = GameFormats.LerpColor(_flashColor, Color.Black, NodeAction.ModifyStep(((flashTest - 0.5f) * 2),
                            StepModifier.Linear));
                    }
                }
                else
                {
                    Color = GameFormats.LerpColor(Color.White, _flashColor, NodeAction.ModifyStep((flashTest * 2), StepModifier.Linear));
                    if (this is Character)
                    {
                        GlowColor = GameFormats.LerpColor(Color.Black, _flashColor, NodeAction.ModifyStep((flashTest * 2),
                            StepModifier.Linear));
                    }
                }
            }
            else if (this is Character) 
            {
                Color = Color.White;
                GlowColor = Color.Black;
            }

            // The player's glow, darkened by 0.2, sets the post-processing vignette colour.
            if (this is Player)
            {
                PostProcessing.SetVignetteColor(ColorUtils.DarkenColor(GlowColor, 0.2f));
            }

            if (Animations != null)
                CurrentAnimation.Update(time.ElapsedSec);

            // The label follows the object, offset on Z by 0.1 plus BottomCrop.
            if (Label is LabelNode)
                Label.Position = Position - new Vector3(0, 0, 0.1f + BottomCrop);

            // The player's own position is not extrapolated here.
            if (this is Player)
                return;


            // The object being manipulated in the world is not moved; velocities under 0.001 on
            // both axes count as stopped.
            if (World != null && World.Manipulating != this)
            {
                if (Math.Abs(_moveVector.X) > 0.001f || Math.Abs(_moveVector.Y) > 0.001)
                {
                    float dt = ((time.LogicTotal - _lastMoveTime) / 1000f);

                    // Once the world has processed an update past the one that set this motion,
                    // the object snaps to its target and stops, so overshoot from extrapolation
                    // ends at that point.
                    if (_lastMoveTick < World.LastUpdateId)
                    {
                        _moveVector = Vector3.Zero;
                        Position = _targetPosition;
                        return;
                    }
    
                    // Position is extrapolated linearly from the position held when the packet
                    // arrived. For example, moving 2 tiles over dt=200 ms gives a _moveVector of
                    // 10 tiles/s, so 0.1 s later the object is 1 tile past _moveOrigin.
                    Position = _moveOrigin + _moveVector * dt;
                }
            }
        }


        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);

            if (_flashTime > 0)
                _flashTime -= time.ElapsedSec;

            if (CurrentSkinEffect != null)
            {
                CurrentSkinEffect.Position = Position;
            }

            if (CurrentHatEffect != null)
            {
                CurrentHatEffect.Position = Position;
            }

            // The hat follows the current facing each frame and is resized to half the object's
            // size, replacing the size SetHat gave it.
            if (Hat != null)
            {
                UpdateHatDirection((Direction)(int)(CurrentAnimation?.Direction ?? 0));
                Hat.Size = Size * 0.5f;
            }

            // Tag replaces the label text every frame. A segment "[t:N]" is read as DateTime ticks
            // N and shown as the time left in hours:minutes:seconds, each part clamped at 0 and
            // not zero padded, e.g. 1 h 5 min 3 s left shows "1:5:3"; text before and after the
            // segment is kept. Days are not shown, since only the Hours component is used.
            if (Label != null && !string.IsNullOrEmpty(Tag))
            {
                if (Tag.Contains("[t:"))
                {
                    var splitTag = Tag.Split("[t:");
                    var splitTime = splitTag[1].Split("]");
                    var targetTime = new DateTime(Int64.Parse(splitTime[0]));
                    var timeRemaining = targetTime - DateTime.UtcNow;
                    
                    var timeDisplay = String.Format("{0}:{1}:{2}",
                        Math.Max(0,timeRemaining.Hours),  
                        Math.Max(0,timeRemaining.Minutes),  
                        Math.Max(0,timeRemaining.Seconds));

                    if (Label is LabelNode labelNode)
                    {
                        labelNode.Text = splitTag[0] + timeDisplay + splitTime[1];
                    }
                }
                else
                {
                    if (Label is LabelNode labelNode)
                    {
                        labelNode.Text = Tag;
                    }
                }
            }

            // Both colours start as the default colour, so objects that never called Rainbow
            // return here every frame.
            if (_currentRainbowColor == nextRainbowColor)
                return;

            _time -= time.ElapsedSec;

            // Every 0.99 s the index advances, wrapping from 5 to 0, and the current and next
            // colours move on by one.
            if (_rainbowGlow && _time <= 0)
            {
                _time = 0.99f;
                _rainbowIndex++;
                if (_rainbowIndex == Rainbow_Colors.Length)
                    _rainbowIndex = 0;

                colorChangeTime = DateTime.Now;

                _currentRainbowColor = Rainbow_Colors[_rainbowIndex];
                currentColor = Rainbow_Colors_Names[_rainbowIndex];
                if (_rainbowIndex + 1 == Rainbow_Colors.Length)
                    nextRainbowColor = Rainbow_Colors[0];
                else
                    nextRainbowColor = Rainbow_Colors[_rainbowIndex + 1];
            }

            // diff is the part of the step still left: just after a step _time is 0.99, so the
            // blend factor 1 - diff is 0.01 and the colour is almost the current one; at _time 0.5
            // it is halfway to the next colour.
            float diff = Math.Abs(_time % 1);

            Color rainbowColor;

            if (_rainbowGlow)
            {
                rainbowColor = LerpColor(_currentRainbowColor, nextRainbowColor, 1 - diff);
            }
            else
            {
                if (diff > 0.5f)
                    rainbowColor = LerpColor(_currentRainbowColor, nextRainbowColor, ((diff - 0.5f) * 2));
                else
                    rainbowColor = LerpColor(nextRainbowColor, _currentRainbowColor, (diff * 2));
            }

            // The blended colour replaces GlowColor, overriding what Update set for flashing.
            GlowColor = rainbowColor;
            CurrentRainbow = rainbowColor;

            if (Hat != null)
                Hat.GlowColor = CurrentRainbow;
        }


        /// <summary>
        /// ExactPosition is the parent's exact position plus this node's rotated Position times the
        /// parent scale. With UseParentAnchor the node is shifted by the parent's size times
        /// ParentAnchor minus its Origin, e.g. parent size 1, origin (0.5, 1) and anchor (0.3,
        /// 1.14) give (-0.2, 0.14). Children, behind children and lights then get this position and
        /// the combined scale with no rotation (sin 0, cos 1).
        /// </summary>
        public override void SetPosition(Vector3 position, float rotation, float rotateSin,
                                         float rotateCos, Vector3 scale)
        {
            var parentInfluence = Vector2.Zero;
            if (UseParentAnchor && Parent != null)
                parentInfluence = Parent.Size * ParentAnchor - Parent.Size * Parent.Origin;

            ExactPosition = position +
                            RotateXYOrigin(
                                Position + new Vector3(parentInfluence.X, parentInfluence.Y, 0), rotateSin,
                                rotateCos) * scale;

            _exactScale = scale * Scale;

            int d = _children.Count;
            for (int i = 0; i < d; i++)
            {
                _children[i].SetPosition(ExactPosition, 0, 0, 1, _exactScale);
            }

            d = _behindChildren.Count;
            for (int i = 0; i < d; i++)
            {
                _behindChildren[i].SetPosition(ExactPosition, 0, 0, 1, _exactScale);
            }

            d = ChildrenLights.Count;
            for (int i = 0; i < d; i++)
            {
                ChildrenLights[i].SetPosition(ExactPosition, 0, 0, 1, _exactScale);
            }
        }


        public override void Draw(GameRenderer renderer, float alpha)
        {
            if (Hidden)
                return;

            DrawBehindChildren(renderer, alpha);

            // Sight test: the position, made relative to the tilemap focus, must be in
            // Tilemap.Sight. Outside it the effects and a character's name and chat box are hidden
            // and nothing more is drawn this frame; behind children were already drawn above.
            // Inside, they are shown again.
            if (World != null && OnlyRenderInSight && Tilemap.Sight != null)
            {
                IntPoint topLeft = World.Tilemap.GetFocus();
                IntPoint p = new IntPoint((int)Position.X - topLeft.X, (int)Position.Y - topLeft.Y);
                if (!Tilemap.Sight.Contains(p))
                {
                    if (CurrentSkinEffect != null)
                        CurrentSkinEffect.Hidden = true;
                    if (CurrentHatEffect != null)
                        CurrentHatEffect.Hidden = true;

                    if (this is Character character)
                    {
                        character.PlayerWorldName.Hidden = true;
                        if (character.ChatBox != null)
                            character.ChatBox.Hidden = true;
                    }

                    InSight = false;
                    
                    return;
                }

                if (this is Character c)
                {
                    c.PlayerWorldName.Hidden = false;
                    if (c.ChatBox != null)
                        c.ChatBox.Hidden = false;
                }

                if (CurrentSkinEffect != null)
                    CurrentSkinEffect.Hidden = false;
                if (CurrentHatEffect != null)
                    CurrentHatEffect.Hidden = false;

                InSight = true;
            }

            float finalAlpha = alpha * Alpha;
            var frame = CurrentAnimation.Current;
            if (frame != null)
            {
                var size = new Vector2(Size.X * _exactScale.X, Size.Y * _exactScale.Y);
                Vector2 origin, inverseOrigin;

                // Left-facing frames are mirrored.
                bool flip = CurrentAnimation.Direction == Direction.Left;

                // Large frames draw twice as wide, with the horizontal origin at half the rect
                // height divided by its width, mirrored when flipped; e.g. a rect 16 wide and 8
                // high gives origin (0.25, 0.125). inverseOrigin keeps the unmirrored value for
                // the renderer.
                if (frame.Large)
                {
                    size.X *= 2f;
                    origin = new Vector2(frame.Coords.Height / 2f / frame.Coords.Width, 1f / frame.Coords.Height);
                    inverseOrigin = origin;
                    if (flip)
                        origin.X = 1 - origin.X;
                }
                else
                {
                    origin = new Vector2(0.5f, 1f / frame.Coords.Height);
                    inverseOrigin = origin;
                }

                var rect = frame.Coords;

                // BottomCrop removes that fraction of the drawn height, e.g. 0.25 on a height of 2
                // leaves 1.5; it is also passed to the renderer.
                if (Math.Abs(BottomCrop) > Float_Tolerance)
                { 
                    size.Y -= BottomCrop * size.Y;
                }

                var pos = new Vector3(ExactPosition.X, ExactPosition.Y, ExactPosition.Z);

                // Outside the character selector the sprite is lifted on Z by (Data.Z +
                // BehaviorZHeight) times the world scale times 2; with auto scaling the world's
                // base node scale replaces the preference.
                if (!FromSelector)
                {
                    float worldScale = Prefs.world_scale;
                    if (Prefs.auto_scale_world && World != null)
                        worldScale = World.BaseNodeScale;
                    pos.Z += (Data.Z + BehaviorZHeight) * worldScale * 2f;
                }

                // Colour precedence: Color, then white while the hit flash runs, then the first
                // ColorOverrides entry above both; the result is multiplied by the combined alpha.
                var color = Color;
                if (_flashTime > 0)
                    color = ColorUtils.GetColor("#FFFFFF");

                // Child lights share the frame's origin so they line up with a flipped or large
                // sprite.
                foreach (LightNode light in ChildrenLights)
                    light.Origin = origin;

                if (ColorOverrides.Count > 0)
                    color = ColorOverrides[0];

                renderer.DrawGameObject(frame.Texture, rect, pos, size * origin * -1, size,
                                        0, 1, color * finalAlpha, GlowColor, flip,
                                        0.4f, Mask1, Mask2, SampleState, BottomCrop,
                                        size * inverseOrigin * -1, AlphaOutline,
                                        _flashTime > 0, true);
            }

            DrawChildren(renderer, finalAlpha);
        }

        /// <summary>
        /// Children are drawn only while InSight is true, which Draw sets only when its sight test
        /// runs.
        /// </summary>
        protected override void DrawChildren(GameRenderer renderer, float alpha)
        {
            if (!InSight)
                return;

            base.DrawChildren(renderer, alpha);
        }

        /// <summary>
        /// Removes any running action named BehaviorSetZHeight, then tweens BehaviorZHeight from
        /// its current value to height using speed and stepModifier.
        /// </summary>
        public void SetZHeight(float height, float speed, StepModifier stepModifier)
        {
            RemoveAction("BehaviorSetZHeight");
            RunAction(NodeAction.AnimateValue(BehaviorZHeight, height,
                                              stepModifier, speed,
                                              h => { BehaviorZHeight = h; }));
        }

        /// <summary>
        /// Replacing the main hat also removes the behind and front hats, and a null sprite only
        /// clears. The hat is anchored by its top centre at half size and added as a child; the
        /// offsets go into fields shared with the other hat setters, so the last call wins. Unless
        /// animated, a character's HatAnimation is cleared.
        /// </summary>
        public void SetHat(Sprite sprite, float scale = 1.0f, float offsetX = 0.0f, float offsetY = 0.0f,
                           float offsetRotation = 0.0f, bool animated = false)
        {
            if (!animated)
            {
                if (this is Character character)
                    character.HatAnimation = null;
            }

            if (Hat != null)
            {

                Hat.RemoveFromParent();
                Hat = null;

                BehindHat?.RemoveFromParent();
                BehindHat = null;

                FrontHat?.RemoveFromParent();
                FrontHat = null;
            }

            if (sprite == null)
                return;

            Hat = new ItemObject
            {
                AlphaOutline = true
            };
            Hat.SetSprite(sprite, false);
            Hat.Origin = new Vector2(0.5f, 0);
            Hat.Size = new Vector2(0.5f);
            Hat.Scale = new Vector3(scale);
            AddChild(Hat);

            _hatOffSetX = offsetX;
            _hatOffSetY = offsetY;
            _offsetRotation = offsetRotation;
            UpdateHatDirection((Direction)(int)(CurrentAnimation?.Direction ?? 0));
        }

        /// <summary>
        /// Replaces only the behind hat, marked BehindParent so it draws behind the object; it
        /// shares the offset fields with SetHat, and its final UpdateHatDirection call reads Hat,
        /// so a main hat must be set.
        /// </summary>
        public void SetBehindHat(Sprite sprite, float scale = 1.0f, float offsetX = 0.0f, float offsetY = 0.0f,
                                 float offsetRotation = 0.0f, bool animated = false)
        {
            if (!animated)
            {
                if (this is Character character)
                    character.HatAnimation = null;
            }

            if (BehindHat != null)
            {
                BehindHat.RemoveFromParent();
                BehindHat = null;
            }

            if (sprite == null)
                return;

            BehindHat = new ItemObject
            {
                AlphaOutline = true
            };
            BehindHat.SetSprite(sprite, false);
            BehindHat.Origin = new Vector2(0.5f, 0);
            BehindHat.Size = new Vector2(0.5f);
            BehindHat.Scale = new Vector3(scale);
            BehindHat.BehindParent = true;
            AddChild(BehindHat);

            _hatOffSetX = offsetX;
            _hatOffSetY = offsetY;
            _offsetRotation = offsetRotation;
            UpdateHatDirection((Direction)(int)(CurrentAnimation?.Direction ?? 0));
        }

        /// <summary>
        /// Same as SetBehindHat for the front layer (BehindParent false); the main hat must also be
        /// set.
        /// </summary>
        public void SetFrontHat(Sprite sprite, float scale = 1.0f, float offsetX = 0.0f, float offsetY = 0.0f,
                                float offsetRotation = 0.0f, bool animated = false)
        {
            if (!animated)
            {
                if (this is Character character)
                    character.HatAnimation = null;
            }

            if (FrontHat != null)
            {
                FrontHat.RemoveFromParent();
                FrontHat = null;
            }

            if (sprite == null)
                return;

            FrontHat = new ItemObject
            {
                AlphaOutline = true
            };
            FrontHat.SetSprite(sprite, false);
            FrontHat.Origin = new Vector2(0.5f, 0);
            FrontHat.Size = new Vector2(0.5f);
            FrontHat.Scale = new Vector3(scale);
            FrontHat.BehindParent = false;
            AddChild(FrontHat);

            _hatOffSetX = offsetX;
            _hatOffSetY = offsetY;
            _offsetRotation = offsetRotation;
            UpdateHatDirection((Direction)(int)(CurrentAnimation?.Direction ?? 0));
        }

        /// <summary>
        /// Goes through CurrentHatEffect, which detaches the old effect and attaches the new one.
        /// </summary>
        public void SetHatEffect(ParticleSystem<ParticleData> particleSystem)
        {
            CurrentHatEffect = particleSystem;
        }

        /// <summary>
        /// Swaps the sprite on every existing hat and reapplies the main hat's origin, size and
        /// scale to all of them; those are read first, so Hat must be set.
        /// </summary>
        public void UpdateHatSprite(Sprite sprite)
        {
            var origin = Hat.Origin;
            var size = Hat.Size;
            var scale = Hat.Scale;

            if (Hat != null)
            {
                Hat.SetSprite(sprite, false);
                Hat.Origin = origin;
                Hat.Size = size;
                Hat.Scale = scale;
            }

            if (BehindHat != null)
            {
                BehindHat.SetSprite(sprite, false);
                BehindHat.Origin = origin;
                BehindHat.Size = size;
                BehindHat.Scale = scale;
            }

            if (FrontHat != null)
            {
                FrontHat.SetSprite(sprite, false);
                FrontHat.Origin = origin;
                FrontHat.Size = size;
                FrontHat.Scale = scale;
            }
        }


        /// <summary>
        /// Down, or value 0, anchors the hat 0.3 across plus offsets, tilted +45 degrees plus the
        /// offset rotation; every other direction mirrors it to 0.7 minus offsets, -45 degrees and
        /// flipped. The height is 1.14 minus BottomCrop and the vertical offsets, so 1.14 with
        /// none.
        /// </summary>
        public void UpdateHatDirection(Direction direction)
        {
            if (direction == Direction.Down || (int)direction == 0)
            {
                Hat.ParentAnchor = new Vector2(0.3f + _hatOffsetX + _hatOffSetX,
                    1.14f - BottomCrop - _hatOffset - _hatOffSetY);
                Hat.Rotation = (MathHelper.PiOver4) + new Angle(_offsetRotation).Radians;
                Hat.FlipX = false;
            }
            else
            {
                Hat.ParentAnchor = new Vector2(0.7f - _hatOffsetX - _hatOffSetX,
                    1.14f - BottomCrop - _hatOffset - _hatOffSetY);
                Hat.Rotation = (-MathHelper.PiOver4) - new Angle(_offsetRotation).Radians;
                Hat.FlipX = true;
            }

            // With a front hat, facing Up shows only the behind hat and any other direction shows
            // the main and front hats; the extra hats copy the main hat's anchor, rotation and
            // flip.
            if (FrontHat != null)
            {
                if (direction != Direction.Up)
                {
                    Hat.Hidden = false;
                    FrontHat.Hidden = false;
                    if (BehindHat != null)
                        BehindHat.Hidden = true;
                }
                else
                {
                    Hat.Hidden = true;
                    FrontHat.Hidden = true;
                    if (BehindHat != null)
                        BehindHat.Hidden = false;
                }

                FrontHat.ParentAnchor = Hat.ParentAnchor;
                FrontHat.Rotation = Hat.Rotation;
                FrontHat.FlipX = Hat.FlipX;

                if (BehindHat != null)
                {
                    BehindHat.ParentAnchor = Hat.ParentAnchor;
                    BehindHat.Rotation = Hat.Rotation;
                    BehindHat.FlipX = Hat.FlipX;
                }
            }
            else
            {
                // With only a behind hat, it replaces the main hat for every direction but Up,
                // where the main hat shows instead.
                if (BehindHat != null)
                {
                    if (direction != Direction.Up)
                    {
                        Hat.Hidden = true;
                        BehindHat.Hidden = false;

                        if (FrontHat != null)
                            Hat.Hidden = true;
                    }
                    else
                    {
                        Hat.Hidden = false;
                        BehindHat.Hidden = true;

                        if (FrontHat != null)
                            Hat.Hidden = false;
                    }

                    BehindHat.ParentAnchor = Hat.ParentAnchor;
                    BehindHat.Rotation = Hat.Rotation;
                    BehindHat.FlipX = Hat.FlipX;
                }
            }
        }

        /// <summary>
        /// Every sound entry matching the action plays one effect picked at random from its list;
        /// entries with no effects are skipped. Attack sounds use the weapon volume, others the
        /// general SFX volume, and nothing plays without data or while muted.
        /// </summary>
        public void PlaySfx(SoundEffectAction action, float pitch = 0.0f)
        {
            if (Data == null || SoundManager.Muted)
                return;

            foreach (SoundEffectData data in Data.SoundEffects)
            {
                if (data.Action == action)
                {
                    if (data.Effects.Length > 0)
                    {
                        var volume = SoundManager.SFXVolume; 
                        if (data.Action == SoundEffectAction.Attack)
                            volume = SoundManager.WeaponSFXVolume;
                        
                        SoundManager.PlaySfx(data.Effects[dRandom.Next(data.Effects.Length)], volume, pitch);
                    }
                }
            }
        }

        /// <summary>
        /// Hovering the closest object opens its preview only while it is in a world.
        /// </summary>
        public void OnClosestMouseEnter()
        {
            if (World == null)
                return;
            AddContainerPreviewIfBlank();
        }

        /// <summary>
        /// Only containers and character-select entries get a preview, and an existing one is kept.
        /// Containers show the non-blank items of slots 0 to 7, select characters of slots 0 to 3.
        /// The preview starts at half scale and transparent, then grows to 1.25 over 0.1 and fades
        /// in.
        /// </summary>
        public void AddContainerPreviewIfBlank()
        {
            if (ContainerPreview != null)
                return;

            IContainer container = this as IContainer;
            SelectCharacter sc = this as SelectCharacter;
            if (container == null && sc == null)
                return;

            List<Item> itemsList = new List<Item>();
            if (container != null)
            {
                for (int i = 0; i < 8; i++)
                {
                    Item item = container.GetItem(i);
                    if (!item.IsBlank)
                        itemsList.Add(item);
                }
            }
            else if (sc != null)
            {
                for (int i = 0; i < 4; i++)
                {
                    Item item = sc.Items[i];
                    if (!item.IsBlank)
                        itemsList.Add(item);
                }
            }

            ContainerPreview preview = new ContainerPreview(this, itemsList.ToArray());
            preview.Scale = new Vector3(0.5f);
            preview.Alpha = 0;
            World.StatusEffectLayer.AddChild(preview);
            preview.RunAction(NodeAction.ScaleTo(1.25f, StepModifier.Linear, 0.1f));
            preview.RunAction(NodeAction.FadeIn(FlashTime, StepModifier.Linear, 1f));

            ContainerPreview = preview;
        }

        /// <summary>
        /// Running actions are stopped so a fade in does not fight the fade out. The field is
        /// cleared at once while the old preview shrinks, fades and then removes itself, so a new
        /// preview can open during the fade.
        /// </summary>
        public void RemoveContainerPreview()
        {
            if (this is IContainer || this is SelectCharacter)
            {
                if (ContainerPreview != null)
                {
                    ContainerPreview.RemoveAllActions();
                    ContainerPreview.RunAction(NodeAction.ScaleTo(0.5f, StepModifier.QuadraticOut, 0.1f));

                    ContainerPreview.RunAction(NodeAction.Sequence(
                                                   NodeAction.FadeOut(FlashTime, StepModifier.QuadraticOut, 1f),
                                                   NodeAction.RemoveFromParent()));

                    ContainerPreview = null;
                }
            }
        }

        /// <summary>
        /// The preview stays open while the scene's GameInput.ShowBags is set.
        /// </summary>
        public void OnClosestMouseExit()
        {
            if (World == null)
                return;
            
            if (Scene is GameScene scene)
            {
                if (scene.GameInput.ShowBags)
                    return;
            }
            
            RemoveContainerPreview();
        }

        /// <summary>
        /// Leaving the scene removes the preview at once, without the fade.
        /// </summary>
        protected override void OnRemoveFromScene(Scene scene)
        {
            base.OnRemoveFromScene(scene);
            if (this is IContainer || this is SelectCharacter)
            {
                ContainerPreview?.RemoveFromParent();
                ContainerPreview = null;
            }
        }


        /// <summary>
        /// Removes the effects from a snapshot array of the dictionary values, then empties the
        /// dictionary.
        /// </summary>
        public void ClearTethers()
        {
            TetherEffect[] tether = _tethers.Values.ToArray();
            foreach (TetherEffect effect in tether)
            {
                effect.RemoveFromParent();
            }

            _tethers.Clear();
        }


        public static int amount = 5000;


        /// <summary>
        /// Looks up object data by type id in DataManager.Data.Objects.
        /// </summary>
        public static GameObject Create(short type) => Create(DataManager.Data.Objects[type]);


        /// <summary>
        /// The first call scans the executing assembly for GameObject subclasses; later calls reuse
        /// that map, and a repeated simple name keeps the last type found. A data.Class with no
        /// match falls back to plain GameObject.
        /// </summary>
        public static GameObject Create(GameObjectData data, bool fromPool = true)
        {
            if (_types == null)
            {
                _types = new Dictionary<string, Type>();
                foreach (Type type in Assembly.GetExecutingAssembly().GetTypes()
                            .Where(a => a.IsSubclassOf(_baseType)))
                {
                    _types[type.Name] = type;
                }
            }

            if (!_types.TryGetValue(data.Class, out Type usedType))
                usedType = _baseType;

            GameObject o = null;
            // Six classes come from pools and each instance taken is initialised by Set; exact
            // type equality is used, so subclasses of these classes are not pooled.
            if (fromPool)
            {
                if (usedType == typeof(Enemy))
                    o = Allocations.Enemies.Take();
                else if (usedType == typeof(Projectile))
                    o = Allocations.Projectiles.Take();
                else if (usedType == typeof(Character))
                    o = Allocations.Characters.Take();
                else if (usedType == typeof(Object3d))
                    o = Allocations.Object3ds.Take();
                else if (usedType == typeof(StaticObjectFlat))
                    o = Allocations.StaticObjectFlat.Take();
                else if (usedType == typeof(StaticObject))
                    o = Allocations.StaticObjects.Take();

                if (o != null)
                {
                    o.Set(data);
                    return o;
                }
            }

            // Any other class, or no pooled instance taken, is built through the constructor
            // taking GameObjectData, which calls Set; such objects keep FromPool false.
            return (GameObject)Activator.CreateInstance(usedType, data);
        }
    }
}
