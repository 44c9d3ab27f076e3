/*
 * Hosts a minimap inside a square frame, zooms it with the mouse wheel, keeps it centred on the
 * player, and shows tooltip lists of characters near the hovered map point. Each Update passes the
 * frame's radius and screen origin to the minimap shader. It then maps the mouse into world
 * coordinates through the minimap's position and scale and asks the world for characters sorted
 * around that point. From those it creates or refreshes a CharacterList hover tooltip, and a click
 * swaps that tooltip for a CharacterListTeleport menu whose Teleport label sends a command for the
 * last listed candidate. Both tooltips null the container's reference to themselves through
 * OnRemoveFromParent, and nothing past the shader update runs until SetMinimap has been called.
 */
using System;
using System.Linq;
using JalbeVia.Geometry;
using JalbeVia.Tools;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.UI.Desktop.Menus;
using FensaLia.Darza.Game.UI.Menus;
using FensaLia.Darza.Scenes;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Darza.Game.UI.Desktop
{
    public class MinimapContainer : Node
    {
        /// <summary>
        /// Upper bound for the minimap scale. The lower bound, Min_Zoom, is computed in SetMinimap.
        /// </summary>
        private const float Max_Zoom = 8;
        /// <summary>
        /// Cap on how many nearby entities the tooltips list. It is also passed to
        /// DesktopCharactersList as its row limit.
        /// </summary>
        private const int MAX_NEARBY = 20;

        private Minimap _minimap;
        private CharacterList characterList;

        private CharacterListTeleport teleportMenu;
        /// <summary>
        /// Replaced in SetMinimap by the container size over the map's larger side, for example 200
        /// / 800 = 0.25, the scale at which the whole map fits.
        /// </summary>
        private float Min_Zoom = 0.25f;

        public MinimapContainer(int size)
        {

            // Layer sorting draws the background (layer -1) beneath the other children and the
            // outline (layer 1) above them.
            SortFunction = SortFunction.Layer;

            Size = new Vector2(size, size);

            Touchable = true;
            SpriteNode background = new SpriteNode(TextureManager.LocalSprites.CreateSquareSprite());
            background.Color = Color.Black;
            background.SampleState = SampleStates.Point;
            background.Layer = -1;

            background.Scale = new Vector3(1.005f);
            background.Size = new Vector2(200, 200);

            AddChild(background);

            SpriteNode icon = new SpriteNode(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Desktop_Minimap_Outline);
            icon.SampleState = SampleStates.Point;
            icon.Layer = 1;

            AddChild(icon);
        }

        public override void Update(ClientTime time)
        {
            base.Update(time);

            Vector3 pos = ExactPosition;
            // Shader radius is half the on-screen width, e.g. size 200 at scale 1 gives 100.
            DarzaWindow.MinimapShaderDistance.SetValue(Size.X * _exactScale.X / 2f);
            DarzaWindow.MinimapShaderOrigin.SetValue(new Vector2(pos.X, pos.Y));

            // While no minimap is set or any menu is open, both tooltips are dismissed and wheel
            // zoom is skipped.
            if (_minimap == null || Scene.MenuCount > 0)
            {
                if (characterList != null)
                {
                    characterList?.RemoveFromParent();
                }

                teleportMenu?.RemoveFromParent();

                return;
            }

            Vector2 mouse = Scene.GetMousePosition();
            Vector3 fullMouse = new Vector3(mouse.X, mouse.Y, 0);
            bool click = Scene.GetMouseDown(MouseButtons.LEFT);

            // The mouse is converted into this node's parent space before the bounds test.
            if (Contains(FromSceneParent(fullMouse)))
            {
                // World position under the cursor, found by undoing the minimap's offset and
                // scale.
                Vector3 position = GetWorldPosition(fullMouse, _minimap.GetExactPosition(), _minimap.GetScale());

                // Take plus Reverse keeps at most MAX_NEARBY entities. The teleport menu later
                // treats the last element as the closest, so this order must stay as it is.
                Entity[] entities = World.Shared.CreateSortedCharacters(new Vector2(position.X, position.Y), _minimap.Scale.X).Take(MAX_NEARBY).Reverse().ToArray();

                if (characterList != null)
                {
                    if (click && teleportMenu == null)
                    {
                        // A click is ignored when no listed entity is a Character or teleportable.
                        // Returning here also skips zoom handling for this frame.
                        if (!characterList.ContainsCharacter())
                        {
                            return;
                        }

                        // The teleport menu opens where the hover list stood. Removing the hover
                        // list fires its callback, which nulls characterList.
                        Vector3 charPos = characterList.Position;
                        characterList.RemoveFromParent();
                        teleportMenu = new CharacterListTeleport(entities, charPos, fullMouse);
                        teleportMenu.Layer = 19;
                        // Clearing the reference is what lets a new hover list appear, since that
                        // branch requires teleportMenu to be null.
                        teleportMenu.OnRemoveFromParent = () => { teleportMenu = null; };

                        Scene.TooltipLayer.AddChild(teleportMenu);
                    }
                    else if (entities.Length == 0)
                    {
                        characterList?.RemoveFromParent();
                    }
                    else if (entities.Length != characterList.Length || fullMouse != characterList.MousePosition)
                    {
                        // Refreshes when the count changes or the mouse differs from the position
                        // recorded when the list was built.
                        characterList.UpdateEntities(entities);
                    }
                }
                else if (teleportMenu == null && entities.Length != 0)
                {
                    characterList = new CharacterList(entities, fullMouse);
                    characterList.Layer = 19;
                    // Initial offset only. The list's LateUpdate repositions it every frame.
                    characterList.Position = new Vector3(mouse + new Vector2(5, 5), 0);
                    characterList.OnRemoveFromParent = () => { characterList = null; };

                    Scene.TooltipLayer.AddChild(characterList);
                }
            }
            else
            {
                characterList?.RemoveFromParent();
            }

            // The teleport menu stays open while the cursor is inside it or within 12 scaled units
            // of the click point. At scale 2 that distance is 24.
            if (teleportMenu != null && !teleportMenu.Contains(fullMouse))
            {
                GamePoint start = new GamePoint(teleportMenu.MousePos.X, teleportMenu.MousePos.Y);
                GamePoint cursor = new GamePoint(fullMouse.X, fullMouse.Y);

                if (start.Distance(cursor) > 12 * _exactScale.X)
                {
                    teleportMenu.RemoveFromParent();
                }
            }

            //Update minimap scale
            if (Math.Abs(Scene.ScrollDelta) < Float_Tolerance || OptionsMenu.Opened)
            {
                return;
            }

            // Wheel zoom applies only with desktop input and only while WorldScaleHeld is false.
            if (Scene is GameScene s && s.GameInput is DesktopInput input && !input.WorldScaleHeld)
            {
                //All scene sizes are relative to H(800) so normalize the input towards that

                float delta = Scene.ScrollDelta / 800 * Scene.ScrollSensitivity;

                // Example: a scroll of 120 with sensitivity 1 gives delta 0.15, so scale 3 becomes
                // 3.15. The result is clamped to [Min_Zoom, 8].
                float newScale = JalbeVia.Tools.Utils.Clamp(_minimap.Scale.X + delta, Min_Zoom, Max_Zoom);
                // MaxZoom is true when the scale sits at Min_Zoom, i.e. fully zoomed out.
                // LateUpdate then centres the whole map instead of following the player.
                _minimap.MaxZoom = Math.Abs(newScale - Min_Zoom) < Float_Tolerance;
                _minimap.Scale = new Vector3(newScale);
            }
        }

        /// <summary>
        /// Inverse of the minimap transform: subtract its position, then divide per axis by its
        /// scale.
        /// </summary>
        private Vector3 GetWorldPosition(Vector3 mouse, Vector3 minimapPos, Vector3 minimapScale)
        {
            return (mouse - minimapPos) / minimapScale;
        }

        /// <summary>
        /// Removes any previous minimap before adding this one. The start scale is 3 unless
        /// Min_Zoom is larger. Example: size 200 with a 1000x500 map gives Min_Zoom 0.2, scale 3
        /// and MaxZoom false.
        /// </summary>
        public void SetMinimap(Minimap minimap)
        {
            _minimap?.RemoveFromParent();

            _minimap = minimap;
            _minimap.Origin = new Vector2(0, 0);

            AddChild(_minimap);
            Min_Zoom = (float) Size.X / Math.Max(_minimap.Width, _minimap.Height);
            _minimap.Scale = new Vector3(Math.Max(3, Min_Zoom));
            _minimap.MaxZoom = Math.Abs(_minimap.Scale.X - Min_Zoom) < Float_Tolerance;
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);

            if (World.Shared == null || _minimap == null)
            {
                return;
            }

            Player player = World.Shared.Player;

            if (player == null)
            {
                return;
            }

            // Fully zoomed out, the map is centred at minus half its size times the scale, e.g.
            // 1000x500 at 0.2 gives (-100, -50).
            if (_minimap.MaxZoom)
            {
                _minimap.Position = new Vector3(-_minimap.Width, -_minimap.Height, 0) / 2 * _minimap.Scale.X;
                return;
            }

            // Otherwise the map shifts by the scaled player position, so the player sits at the
            // container's origin.
            _minimap.Position = -player.Position * _minimap.Scale;
        }

        /// <summary>
        /// Click menu listing the nearby entities, with a Teleport label. Its target is fixed when
        /// the menu is built, so later movement does not change it.
        /// </summary>
        private class CharacterListTeleport : Sprite9SliceNode
        {
            public Vector3 MousePos;

            private readonly string _closestAtTime;
            public CharacterListTeleport(Entity[] characters, Vector3 pos, Vector3 mousePos) : base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Desktop_Tooltip, TextureManager.LocalSprites.Desktop_Tooltip_Insets)
            {
                Mask = true;
                Color = UIColors.AccentGray;
                Touchable = true;
                Origin = new Vector2(1, 1);
                ParentAnchor = new Vector2(0, 0);
                Position = pos;
                MousePos = mousePos;

                GameObjectLayer teleportLayer = new GameObjectLayer();
                teleportLayer.ParentAnchor = new Vector2(0.5f, 1);
                teleportLayer.Position = new Vector3(0, -15, 0);
                AddChild(teleportLayer);

                LabelNode teleport = new LabelNode
                {
                    Font = GameFont.Jaunt,
                    Text = "Teleport",
                    Position = new Vector3(0, -3, 0),
                    Touchable = true,
                    TouchColorShift = true
                };

                teleport.ScaleTo(20);

                // Teleport candidates. The last one is the closest because Update reverses the
                // sorted list.
                Entity[] players = characters.Where(a => a is Character || a.CanTeleport).ToArray();
                if (players.Length != 0)
                {
                    var closestAtTime = players[^1];
                    string id = closestAtTime.Name;

                    // Teleportable entities are sent by their GameId, and other characters by
                    // Name.
                    if (closestAtTime.CanTeleport)
                    {
                        id = closestAtTime.GameId.ToString();
                    }

                    _closestAtTime = id;
                }

                teleport.OnTouchEnd = (node, location, contains) =>
                                      {
                                          // A release outside the label, or with no candidates,
                                          // sends nothing.
                                          if (!contains || players.Length == 0)
                                          {
                                              return;
                                          }

                                          CharacterActions.SendCommand("teleport", _closestAtTime);
                                      };

                teleportLayer.AddChild(teleport);

                DesktopCharactersList list = new DesktopCharactersList(20, MAX_NEARBY, false, Color.White)
                {
                    Origin = new Vector2(0.5f, 0.25f),
                    ParentAnchor = new Vector2(0.5f, 0.25f)
                };

                list.UpdateCharacters(characters, true);
                AddChild(list);

                Vector2 offset = new Vector2(TextureManager.LocalSprites.Desktop_Tooltip_Insets.Width + 8, TextureManager.LocalSprites.Desktop_Tooltip_Insets.Height + 4);

                Scale = new Vector3(DesktopUI.UIScale * 1.2f);
                // Adds 25 units over the hover list's sizing, making room for the Teleport label
                // row.
                Size = list.Size + offset + new Vector2(25);
            }

            /// <summary>
            /// Children are drawn in a plain batch. The current cropped or game-object batch is
            /// ended, the children are drawn, and that same batch is restarted. Any other render
            /// state throws.
            /// </summary>
            public override void Draw(GameRenderer renderer, float alpha)
            {
                float a = alpha * Alpha;

                if (Hidden)
                {
                    return;
                }

                Draw9Slice(renderer, a);

                if (GameRenderer.RenderState == RenderState.BasicCropped)
                {
                    renderer.EndCropped();
                    renderer.Begin(null);
                    DrawChildren(renderer, alpha * Alpha);
                    renderer.End();
                    renderer.BeginCropped();
                }
                else if (GameRenderer.RenderState == RenderState.GameObject)
                {
                    renderer.EndGameObjects(GetParentsHierarchy());
                    renderer.Begin(null);
                    DrawChildren(renderer, alpha * Alpha);
                    renderer.End();
                    renderer.BeginGameObjects();
                }
                else if (GameRenderer.RenderState == RenderState.Basic)
                {
                    DrawChildren(renderer, alpha * Alpha);
                }
                else
                {
                    throw new Exception($"Invalid render state: {GameRenderer.RenderState} when drawing CroppedObjectLayer");
                }
            }

            public override void Update(ClientTime time)
            {
                base.Update(time);
            }
        }

        /// <summary>
        /// Hover tooltip listing nearby entities. It follows the mouse and removes itself when the
        /// mouse leaves its bounds.
        /// </summary>
        private class CharacterList : Sprite9SliceNode
        {
            public readonly Vector3 MousePosition;
            public int Length;

            private readonly DesktopCharactersList _list;
            private Entity[] _characters;

            public CharacterList(Entity[] characters, Vector3 mousePosition) : base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Desktop_Tooltip, TextureManager.LocalSprites.Desktop_Tooltip_Insets)
            {
                _characters = characters;
                _list = new DesktopCharactersList(20, MAX_NEARBY, false, Color.White);
                Mask = true;
                Color = UIColors.AccentGray;
                MousePosition = mousePosition;
                Touchable = true;
                Origin = new Vector2(1, 1);
                ParentAnchor = new Vector2(0, 0);

                UpdateEntities(characters);
                AddChild(_list);

                Scale = new Vector3(DesktopUI.UIScale * 1.2f);
            }

            /// <summary>
            /// True if any listed entity is a Character or can teleport. This is used to decide
            /// whether a click may open the teleport menu.
            /// </summary>
            public bool ContainsCharacter()
            {
                return _characters.Where(a => a is Character || a.CanTeleport).Any();
            }

            /// <summary>
            /// Replaces the entities and resizes the panel to the list plus inset padding. Length
            /// is kept so Update can detect count changes.
            /// </summary>
            public void UpdateEntities(Entity[] entities)
            {
                _characters = entities;
                _list.UpdateCharacters(_characters, true);
                Length = _characters.Length;
                var offset = new Vector2(TextureManager.LocalSprites.Desktop_Tooltip_Insets.Width + 8, TextureManager.LocalSprites.Desktop_Tooltip_Insets.Height + 4);
                Size = _list.Size + offset;
            }

            public override void Update(ClientTime time)
            {
                base.Update(time);
                Vector2 ms = Scene.GetMousePosition();

                if (!Contains(FromSceneParent(new Vector3(ms, 0))))
                {
                    RemoveFromParent();
                }
            }

            public override void LateUpdate(ClientTime time)
            {
                base.LateUpdate(time);
                Vector2 mouse = Scene.GetMousePosition();
                Vector2 ms = mouse - Scene.Size / 2;

                // The origin flips per screen quadrant so the tooltip always extends toward the
                // screen centre.
                Origin = new Vector2(ms.X < 0 ? 0 : 1, ms.Y < 0 ? 0 : 1);
                Position = new Vector3(mouse + new Vector2(5), 0);
            }

            public override void Draw(GameRenderer renderer, float alpha)
            {
                float a = alpha * Alpha;

                if (Hidden)
                {
                    return;
                }

                Draw9Slice(renderer, a);

                if (GameRenderer.RenderState == RenderState.BasicCropped)
                {
                    renderer.EndCropped();
                    renderer.Begin(null);
                    DrawChildren(renderer, alpha * Alpha);
                    renderer.End();
                    renderer.BeginCropped();
                }
                else if (GameRenderer.RenderState == RenderState.GameObject)
                {
                    renderer.EndGameObjects(GetParentsHierarchy());
                    renderer.Begin(null);
                    DrawChildren(renderer, alpha * Alpha);
                    renderer.End();
                    renderer.BeginGameObjects();
                }
                else if (GameRenderer.RenderState == RenderState.Basic)
                {
                    DrawChildren(renderer, alpha * Alpha);
                }
                else
                {
                    throw new Exception($"Invalid render state: {GameRenderer.RenderState} when drawing CroppedObjectLayer");
                }
            }
        }
    }
}
