/*
 * A vertical list of rows built up front, one per allowed slot, each showing an entity's sprite
 * and coloured name, plus a label that shows when the list is empty. UpdateCharacters feeds
 * entities into rows by index and resizes the list. Each row keeps its entity, opens a character
 * tooltip on hover and, on a mouse press inside it, opens a CharacterActions menu in a layer
 * attached to the scene's tooltip layer. At most one tooltip and one actions menu are referenced
 * at a time, through static fields that every row of every list shares.
 */
using System;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.UI.Desktop.Tooltips;
using FensaLia.Darza.Scenes;
using FensaLia.Graphics;
using FensaLia.Nodes;
using JalbeVia.Structures;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Darza.Game.UI.Desktop.Menus
{
    public class DesktopCharactersList: Node
    {
        private const int Width_Height_Scalar = 5;
        public static CharacterActions Actions;
        public static DesktopCharacterTooltip Tooltip;
        private readonly LabelNode _noCharacters;
        private readonly CharacterSummary[] _summaries;
        private readonly float _summaryHeight;
        public int MaxCharacterCount;
        /// <summary>
        /// Built with the list but added to the scene's tooltip layer in OnAddToScene and resized
        /// to the scene every frame, because action menus are positioned at scene mouse
        /// coordinates.
        /// </summary>
        private BasicObjectLayer _actionsLayer = new BasicObjectLayer();

        public DesktopCharactersList(float summaryHeight, int maxCharacterCount, bool showLeftClick, Color? textColor = null)
        {
            _summaryHeight = summaryHeight;
            MaxCharacterCount = maxCharacterCount;
            _summaries = new CharacterSummary[maxCharacterCount];

            var objLayer = new GameObjectLayer();
            AddChild(objLayer);

            _noCharacters = new LabelNode
            {
                Font = GameFont.Jaunt32,
                Bold = true,
                Text = "No nearby characters",
                Color = textColor ?? Color.White,
                ParentAnchor = new Vector2(0.5f, 0.5f),
                Origin = new Vector2(0.5f, 0.5f)
            };
            _noCharacters.ScaleTo(summaryHeight * 0.6f);

            AddChild(_noCharacters);

            // Rows are stacked summaryHeight apart. UpdateCharacters only refills or hides them,
            // so maxCharacterCount caps how many entities can appear.
            for (var i = 0; i < maxCharacterCount; i++)
            {
                var summary = new CharacterSummary(summaryHeight, objLayer, showLeftClick, _actionsLayer)
                {
                    ParentAnchor = new Vector2(0, 0),
                    Origin = new Vector2(0, 0),
                    Position = {Y = summaryHeight * i}
                };
                AddChild(summary);
                _summaries[i] = summary;
            }

            // The initial size fits the empty-list label plus a margin of 10% of the row height.
            Size = _noCharacters.ScaledSize + new Vector2(summaryHeight * 0.1f);
        }

        protected override void OnAddToScene(Scene scene)
        {
            base.OnAddToScene(scene);
            scene.TooltipLayer.AddChild(_actionsLayer);
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);
            
            _actionsLayer.Size = Scene.Size;
        }
        
        public void UpdateCharacters(Entity[] characters, bool reverse = false)
        {
            var width = 0f;
            var drawWidth = characters.Length + 1;
            if (reverse)
                drawWidth = 1;

            for (var i = 0; i < _summaries.Length; i++)
            {
                var summary = _summaries[i];

                // While a tooltip or actions menu exists, rows keep their current entities and
                // just refresh them. If one still exists when the last row is reached, the method
                // returns before touching the size or the empty label.
                if (Tooltip != null || Actions != null)
                {
                    summary.UpdateSelf();
                    if (i == _summaries.Length - 1)
                        return;
                    width = Math.Max(width, summary.Size.X);
                    continue;
                }

                // Rows past the end of the array get null, which hides them.
                if (i < characters.Length)
                {
                    summary.Update(characters[i]);
                    if (!((characters[i] as Character == null || (characters[i] as Character).Locked) && (characters[i] as Enemy == null || !(characters[i] as Enemy).Npc)))
                    {
                        if (!reverse)
                            drawWidth--;
                        else
                            drawWidth++;
                    }
                        

                    width = Math.Max(width, summary.Size.X);
                    continue;
                }

                summary.Update(null);
            }

            // The height counts no more rows than exist, so with 5 rows and 8 entities it is 5 row
            // heights. Width gets 4 extra, and the empty case adds 8 around the label.
            _noCharacters.Hidden = characters.Length != 0;
            Size = characters.Length > 0
                ? new Vector2(width + 4,_summaryHeight * Math.Min(_summaries.Length, characters.Length))
                : _noCharacters.ScaledSize + new Vector2(8f);
        }

        /// <summary>
        /// One row: a sprite also drawn through the shared object layer, a name label to its right,
        /// and the state for opening tooltips and the actions menu.
        /// </summary>
        private class CharacterSummary: Node
        {
            private static readonly Color GuildColor = new Color(127, 255, 127, 255);
            private readonly float _height;
            private readonly LabelNode _name;
            private readonly bool _showLeftClick;
            private readonly ItemObject _sprite;
            private Entity _entity;
            private bool _inGuild;
            private bool _locked;
            private BasicObjectLayer _actionsLayer;

            /// <summary>
            /// Both start at -1 to mean nothing shown yet. _lastPresented holds the GameId of the
            /// entity whose tooltip this row opened, or -1.
            /// </summary>
            private short _displayType = -1;
            private int _lastPresented = -1;
            
            public CharacterSummary(float height, GameObjectLayer objLayer, bool showLeftClick, BasicObjectLayer bol)
            {
                _height = height;
                _showLeftClick = showLeftClick;
                Touchable = true;
                _actionsLayer = bol;

                _sprite = new ItemObject
                {
                    Position = new Vector3(0, 2, 0),
                    ParentAnchor = new Vector2(0, 0.5f),
                    Origin = new Vector2(0, 0.5f),
                    AlphaOutline = true
                };
                AddChild(_sprite);
                objLayer.AddDrawOnly(_sprite);

                _name = new LabelNode
                {
                    Font = GameFont.Jaunt32,
                    Bold = true,
                    Outlined = true
                };
                _name.ScaleTo(_height * 0.55f);
                _name.ParentAnchor = new Vector2(0, 0.5f);
                _name.Origin = new Vector2(0, 0.5f);
                // The name starts 1.1 row heights in, clearing the sprite, which is scaled to 0.9
                // of the height.
                _name.Position.X = height * 1.1f;
                AddChild(_name);

                Size = new Vector2(_name.Position.X + _name.ScaledSize.X, height);
            }

            public void UpdateSelf()
            {
                Update(_entity);
            }

            public override void MouseEntered()
            {
                base.MouseEntered();
                if (World.Shared == null)
                    return;
                
                if (_entity == null)
                    return;
                
                // No hover tooltip while an actions menu is open; any tooltip from another row is
                // replaced, since only one is kept.
                if (DesktopCharactersList.Actions != null)
                    return;

                DesktopCharactersList.Tooltip?.RemoveFromParent();
                DesktopCharactersList.Tooltip = null;

                // Only characters get a tooltip, but _lastPresented is set for any entity, so
                // MouseExited still runs its clean-up.
                if (_entity as Character != null)
                {
                    DesktopCharactersList.Tooltip = new DesktopCharacterTooltip((Character) _entity, _showLeftClick, true);
                    DesktopCharactersList.Tooltip.Layer = 1000;
                    DesktopCharactersList.Tooltip.Open();
                    if (Scene is GameScene)
                        (Scene as GameScene).TooltipLayer.AddChild(DesktopCharactersList.Tooltip);
                }
                _lastPresented = _entity.GameId;
            }

            private void SetTextColor(Color color)
            {
                 _name.Color = color;
            }
            
            public override void MouseExited()
            {
                base.MouseExited();
                // Clears the shared tooltip only when this row presented something, so leaving an
                // unused row leaves another row's tooltip open.
                if (World.Shared == null || _lastPresented == -1)
                    return;

                DesktopCharactersList.Tooltip?.RemoveFromParent();
                DesktopCharactersList.Tooltip = null;
                
                _lastPresented = -1;
            }

            public void Update(Entity entity)
            {
                // Uninitialised entities are skipped entirely, leaving the row showing its
                // previous entity.
                if (entity != null && !entity.Initialized)
                    return;
                // changed marks a switch of entity; for characters it is also set when the lock or
                // guild match differs from the cached values, and only then is the name colour
                // recomputed.
                var changed = _entity != entity;
                _entity = entity;

                Hidden = entity == null;
                _sprite.Hidden = Hidden;
                if (Hidden)
                {
                    // A stored GameId of 0 or -1 counts as nothing presented, so no tooltip is
                    // closed.
                    if (_lastPresented <= 0)
                        return;
                    DesktopCharactersList.Tooltip?.RemoveFromParent();
                    DesktopCharactersList.Tooltip = null;
                    _lastPresented = -1;
                    return;
                }

                if (entity == null)
                    return;

                var displayType = entity.DisplayType;
                if (_displayType != displayType)
                {
                    _displayType = displayType;
                    _sprite.SetSprite(entity.DisplaySprite, false);
                    _sprite.ScaleAspectHeight(_height * 0.9f);
                }
                _sprite.Mask1 = entity.Mask1;
                _sprite.Mask2 = entity.Mask2;

                if (_name.Text != entity.Name)
                {
                    _name.Text = entity.Name;
                    Size = new Vector2(_name.Position.X + _name.ScaledSize.X, _height);
                }

                if (entity as Character != null)
                {
                    changed = changed || (entity as Character).Locked != _locked;
                    changed = changed || ((World.Shared?.Player?.GuildName == (entity as Character).GuildName) != _inGuild);
                }

                if (changed)
                {
                    // Colour priority: NPC colour first, then guild green, then the locked colour,
                    // else white.
                    SetTextColor(Color.White);
                    
                    if (entity.Npc)
                    {
                        SetTextColor(Minimap.NpcColor);
                    }
                    else if (entity as Character != null)
                    {
                        _locked = (entity as Character).Locked;
                        // Both guild names must match and the player's must be non-empty, so two
                        // players without a guild are not coloured as guildmates.
                        _inGuild = (entity as Character).GuildName == World.Shared?.Player?.GuildName && !string.IsNullOrEmpty(World.Shared?.Player?.GuildName);
                        if (_inGuild)
                            SetTextColor(GuildColor);
                        else if ((entity as Character).Locked)
                            SetTextColor(Minimap.LockedColor);
                    }
                }

                // If the entity changed while this row's tooltip was open (MouseExited has not
                // cleared it), the tooltip is rebuilt for the new entity.
                if (_lastPresented > 0 && _lastPresented != _entity.GameId && World.Shared != null)
                {
                    DesktopCharactersList.Tooltip?.RemoveFromParent();
                    DesktopCharactersList.Tooltip = null;
                    if (_entity as Character != null)
                    {
                        DesktopCharactersList.Tooltip = new DesktopCharacterTooltip((Character) _entity, _showLeftClick, true);
                        DesktopCharactersList.Tooltip.Layer = 1000;
                        DesktopCharactersList.Tooltip.Open();
                        if (Scene is GameScene)
                            (Scene as GameScene).TooltipLayer.AddChild(DesktopCharactersList.Tooltip);
                    }
                    _lastPresented = _entity.GameId;
                }

                // Drops the static reference once the menu has left its parent, so MouseEntered
                // can show hover tooltips again.
                if (DesktopCharactersList.Actions != null && DesktopCharactersList.Actions.Parent == null)
                    DesktopCharactersList.Actions = null;

                    
                // Handled inside Update: when mouse button 0 reports down and the pointer is
                // inside this row, the tooltip closes and a new actions menu replaces any old one.
                if (Scene?.GetMouseDown(0) == true)
                {
                    var pos = Scene.GetMousePosition();
                    // The scene mouse position is converted through FromSceneParent before the
                    // Contains test.
                    if (!Contains(FromSceneParent(new Vector3(pos, 0))))
                        return;
                
                    DesktopCharactersList.Tooltip?.RemoveFromParent();
                    DesktopCharactersList.Tooltip = null;
                    _lastPresented = -1;
                    
                    DesktopCharactersList.Actions?.RemoveFromParent();
                    DesktopCharactersList.Actions = new CharacterActions(_entity)
                    {
                        Layer = 30,
                        ParentAnchor = new Vector2(0, 0)
                    };

                    // The menu's corner is chosen by which quarter of the scene was clicked, so it
                    // extends toward the centre. Example: scene 800x600, click (700,100): offset
                    // (300,-200), Origin (1,0), and the 10 nudge gives Position (710,90).
                    var offset = pos - Scene.Size / 2;
                    DesktopCharactersList.Actions.Origin = new Vector2(offset.X < 0 ? 0 : 1, offset.Y < 0 ? 0 : 1);
                    DesktopCharactersList.Actions.Position = new Vector3(pos, 0);
                    var offsetAmt = 10;
                    DesktopCharactersList.Actions.Position += new Vector3(DesktopCharactersList.Actions.Origin.X > 0.5f ? offsetAmt: -offsetAmt, DesktopCharactersList.Actions.Origin.Y > 0.5f ? offsetAmt: -offsetAmt, 0);
                    _actionsLayer.AddChild(DesktopCharactersList.Actions);

                }
                
            }
        }
    }
}
