/*
 * Turns desktop keyboard and mouse input into the inherited input state (Moving, MoveAngle,
 * Shooting, ShootAngle, Activate, Escape, ShowBags) and into direct actions on the world, the
 * player's slots and the desktop UI. The constructor reads every key binding from Prefs once and
 * places a hidden aim-marker sprite. Update polls those bindings each tick while Scene.Focused is
 * false and the options menu is closed, then always recomputes shooting from _mouseHeld and
 * _autoFire. TouchBegan and TouchEnded keep _mouseHeld in step with the mouse button. Aim stores a
 * callback that the next TouchBegan answers with a world point, or that mouse button 1 cancels
 * inside Update.
 */
using System;
using JalbeVia.Tools;
using JalbeVia.Geometry;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.UI.Menus;
using FensaLia.Darza.Scenes;
using JalbeVia.Data;
using JalbeVia.Data.Items;
using JalbeVia.Structures;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Utils = JalbeVia.Tools.Utils;

namespace FensaLia.Darza.Game.UI.Desktop {
    public class DesktopInput : GameInput {
        /// <summary>
        /// Used as a per-second rate: multiplied by ElapsedSec for camera rotation (times
        /// camera_sensitivity) and for spinning the aim marker; e.g. holding a rotate key for 0.5 s
        /// at sensitivity 1 changes the rotation by about 1.57.
        /// </summary>
        private const float Rotation_Speed = 3.1415927f;

        private readonly InputOption _activate;
        private readonly SpriteNode _aimAssist;
        private readonly InputOption _autoFireKey;
        private readonly InputOption _consumeHpPot;
        private readonly InputOption _escape;
        private readonly InputOption _moveDown;
        private readonly InputOption _moveLeft;
        private readonly InputOption _moveRight;
        private readonly InputOption _moveUp;
        private readonly InputOption _offSetCamera;
        private readonly InputOption _resetCamera;
        private readonly InputOption _rotateLeft;
        private readonly InputOption _rotateRight;
        private readonly InputOption _useAbility;
        private readonly InputOption _useSlot1;
        private readonly InputOption _useSlot2;
        private readonly InputOption _useSlot3;
        private readonly InputOption _useSlot4;
        private readonly InputOption _useSlot5;
        private readonly InputOption _useSlot6;
        private readonly InputOption _useSlot7;
        private readonly InputOption _useSlot8;
        private readonly InputOption _worldScaleZoom;
        private readonly InputOption _toggleInventory;
        private readonly InputOption _emoteWheel;
        private readonly InputOption _showLootContent;
        /// <summary>
        /// Non-null only while an Aim request is pending; TouchBegan invokes and clears it, and
        /// mouse button 1 in Update clears it without invoking.
        /// </summary>
        private Action<Vector2> _aimCallback;
        /// <summary>
        /// Flipped each time the auto-fire binding goes down, and never reset elsewhere.
        /// </summary>
        private bool _autoFire;
        /// <summary>
        /// True between TouchBegan and TouchEnded; Update reads it to decide Shooting and
        /// AutoShooting.
        /// </summary>
        private bool _mouseHeld;
        /// <summary>
        /// Edge latch so ShowEmoteWheel runs once per hold instead of every frame; cleared whenever
        /// the wheel binding is released or chat blocks it.
        /// </summary>
        private bool _heldEmoteWheelAlready;
        /// <summary>
        /// Refreshed each Update inside the polled branch, so it keeps its last value while polling
        /// is skipped.
        /// </summary>
        public bool WorldScaleHeld;

        public DesktopInput(Scene scene) {
            // Covering the whole scene from the top-left corner lets CalcShootAngle treat Size / 2
            // as the screen centre.
            Size = scene.Size;
            Origin = new Vector2(0.0f, 0.0f);
            ParentAnchor = new Vector2(0.0f, 0.0f);
            Touchable = true;
            _moveUp = Prefs.LoadInputOption(InputOptions.WalkUp);
            _moveDown = Prefs.LoadInputOption(InputOptions.WalkDown);
            _moveLeft = Prefs.LoadInputOption(InputOptions.WalkLeft);
            _moveRight = Prefs.LoadInputOption(InputOptions.WalkRight);
            _useSlot1 = Prefs.LoadOption(InputOptions.UseSlot1);
            _useSlot2 = Prefs.LoadOption(InputOptions.UseSlot2);
            _useSlot3 = Prefs.LoadOption(InputOptions.UseSlot3);
            _useSlot4 = Prefs.LoadOption(InputOptions.UseSlot4);
            _useSlot5 = Prefs.LoadOption(InputOptions.UseSlot5);
            _useSlot6 = Prefs.LoadOption(InputOptions.UseSlot6);
            _useSlot7 = Prefs.LoadOption(InputOptions.UseSlot7);
            _useSlot8 = Prefs.LoadOption(InputOptions.UseSlot8);
            _useAbility = Prefs.LoadInputOption(InputOptions.UseAbility);
            _rotateRight = Prefs.LoadInputOption(InputOptions.RotateRight);
            _rotateLeft = Prefs.LoadInputOption(InputOptions.RotateLeft);
            _escape = Prefs.LoadInputOption(InputOptions.Nexus);
            _activate = Prefs.LoadInputOption(InputOptions.Activate);
            _consumeHpPot = Prefs.LoadInputOption(InputOptions.UseHealthPotion);
            _autoFireKey = Prefs.LoadInputOption(InputOptions.AutoFire);
            _resetCamera = Prefs.LoadInputOption(InputOptions.ResetCamera);
            _offSetCamera = Prefs.LoadInputOption(InputOptions.OffsetCamera);
            _worldScaleZoom = Prefs.LoadInputOption(InputOptions.WorldScaleZoom);
            _toggleInventory = Prefs.LoadInputOption(InputOptions.HideInventory);
            _emoteWheel = Prefs.LoadInputOption(InputOptions.EmoteWheel);
            _showLootContent = Prefs.LoadInputOption(InputOptions.ShowLootContent);
            // Marker stays hidden until Aim is called, then follows the mouse while an aim
            // callback is pending.
            _aimAssist = new SpriteNode(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Aim_Assist) {
                ParentAnchor = new Vector2(0.0f, 0.0f),
                Hidden = true
            };
            _aimAssist.ScaleAspectHeight(100f);
            AddChild(_aimAssist);
        }

        public override void Update(ClientTime time) {
            base.Update(time);
            // All key polling below runs only when Scene.Focused is false and no options menu is
            // open; otherwise only the movement-key branch at the end and the shooting code apply.
            if (!Scene.Focused) {
                if (!OptionsMenu.Opened) {
                    // Manual rotation is allowed only while World.ForceAngle equals -1; any other
                    // value skips the rotate keys.
                    if (Utils.Equals(World.ForceAngle, -1.0f)) {
                        if (!Player.InCutscene) {
                            var rotateLeft = _rotateLeft.Held(Scene);
                            var rotateRight = _rotateRight.Held(Scene);
                            // Holding both rotate keys cancels out, and so does holding neither.
                            if (rotateLeft && !rotateRight) {
                                World.Shared.SetWorldRotation(World.WorldRotation -
                                    (Rotation_Speed * time.ElapsedSec) * Prefs.camera_sensitivity);
                            }
                            else if (rotateRight && !rotateLeft) {
                                World.Shared.SetWorldRotation(World.WorldRotation +
                                    (Rotation_Speed * time.ElapsedSec) * Prefs.camera_sensitivity);
                            }
                        }
                    }

                    // Each axis ends in -1..1, so opposite keys cancel; e.g. up plus right gives
                    // (1, 1), a diagonal. When no key is held MoveAngle keeps its last value and
                    // only Moving becomes false.
                    var dir = new IntPoint(0, 0);
                    if (_moveUp.Held(Scene)) dir.Y = dir.Y + 1;
                    if (_moveDown.Held(Scene)) dir.Y = dir.Y - 1;
                    if (_moveLeft.Held(Scene)) dir.X = dir.X - 1;
                    if (_moveRight.Held(Scene)) dir.X = dir.X + 1;
                    Moving = dir.X != 0 || dir.Y != 0;
                    if (Moving) {
                        MoveAngle = new Angle((GamePoint)dir);
                        MoveSpeed = 1.0f;
                    }

                    if (_escape.Down(Scene)) Escape = true;
                    var pageUp = Scene.GetKeyHeld(Keys.Up);
                    var pageDown = Scene.GetKeyHeld(Keys.Down);
                    // While the loot binding is held every container preview object gets a
                    // preview; once released, previews are removed except on objects the mouse is
                    // hovering.
                    ShowBags = _showLootContent.Held(Scene);
                    if (World.Shared != null) {
                        var cameraOffset = World.Shared.CameraOffset;
                        if (!Player.InCutscene) {
                            if (ShowBags) {
                                foreach (var obj in World.Shared.ContainerPreviewObjects) {
                                    World.Shared.GetGameObject(obj.GameId).AddContainerPreviewIfBlank();
                                }
                            }
                            else {
                                foreach (var obj in World.Shared.ContainerPreviewObjects) {
                                    var gameObject = World.Shared.GetGameObject(obj.GameId);
                                    if (!gameObject.Hovered)
                                        gameObject.RemoveContainerPreview();
                                }
                            }
                        }
                    }

                    // Hotkeys 1 to 8 map to slots 4 to 11, or to 12 to 19 while the backpack is
                    // shown; e.g. hotkey 3 with the backpack open reads slot 6 + 8 = 14.
                    var backpackOffset = DesktopUI.ShowingBackpack ? 8 : 0;
                    if (_useSlot1.Down(Scene)) {
                        // Non-consumable equipment is swapped into the first of slots 0 to 3 that
                        // can hold it; if none can, nothing happens. Anything else is used in
                        // place.
                        var slot = Player.Slots[4 + backpackOffset];
                        if (!slot.Item.IsBlank) {
                            if (slot.Item.Data is EquipmentData &&
                                !slot.Item.Data.Consumable) {
                                for (var i = 0; i < 4; i++) {
                                    var theSlot = Player.Slots[i];
                                    if (theSlot.CanHoldItem(slot.Item)) {
                                        theSlot.SwapWith(slot);
                                        break;
                                    }
                                }
                            }
                            else {
                                slot.UseItem();
                            }
                        }
                    }

                    // Same rule as hotkey 1, on the next slot index.
                    if (_useSlot2.Down(Scene)) {
                        var slot = Player.Slots[5 + backpackOffset];
                        if (!slot.Item.IsBlank) {
                            if (slot.Item.Data is EquipmentData && !slot.Item.Data.Consumable) {
                                for (var i = 0; i < 4; i++) {
                                    var theSlot = Player.Slots[i];
                                    if (theSlot.CanHoldItem(slot.Item)) {
                                        theSlot.SwapWith(slot);
                                        break;
                                    }
                                }
                            }
                            else {
                                slot.UseItem();
                            }
                        }
                    }

                    // Same rule as hotkey 1, on the next slot index.
                    if (_useSlot3.Down(Scene)) {
                        var slot = Player.Slots[6 + backpackOffset];
                        if (!slot.Item.IsBlank) {
                            if (slot.Item.Data is EquipmentData && !slot.Item.Data.Consumable) {
                                for (var i = 0; i < 4; i++) {
                                    var theSlot = Player.Slots[i];
                                    if (theSlot.CanHoldItem(slot.Item)) {
                                        theSlot.SwapWith(slot);
                                        break;
                                    }
                                }
                            }
                            else {
                                slot.UseItem();
                            }
                        }
                    }

                    // Same rule as hotkey 1, on the next slot index.
                    if (_useSlot4.Down(Scene)) {
                        var slot = Player.Slots[7 + backpackOffset];
                        if (!slot.Item.IsBlank) {
                            if (slot.Item.Data is EquipmentData && !slot.Item.Data.Consumable) {
                                for (var i = 0; i < 4; i++) {
                                    var theSlot = Player.Slots[i];
                                    if (theSlot.CanHoldItem(slot.Item)) {
                                        theSlot.SwapWith(slot);
                                        break;
                                    }
                                }
                            }
                            else {
                                slot.UseItem();
                            }
                        }
                    }

                    // Same rule as hotkey 1, on the next slot index.
                    if (_useSlot5.Down(Scene)) {
                        var slot = Player.Slots[8 + backpackOffset];
                        if (!slot.Item.IsBlank) {
                            if (slot.Item.Data is EquipmentData && !slot.Item.Data.Consumable) {
                                for (var i = 0; i < 4; i++) {
                                    var theSlot = Player.Slots[i];
                                    if (theSlot.CanHoldItem(slot.Item)) {
                                        theSlot.SwapWith(slot);
                                        break;
                                    }
                                }
                            }
                            else {
                                slot.UseItem();
                            }
                        }
                    }

                    // Same rule as hotkey 1, on the next slot index.
                    if (_useSlot6.Down(Scene)) {
                        var slot = Player.Slots[9 + backpackOffset];
                        if (!slot.Item.IsBlank) {
                            if (slot.Item.Data is EquipmentData && !slot.Item.Data.Consumable) {
                                for (var i = 0; i < 4; i++) {
                                    var theSlot = Player.Slots[i];
                                    if (theSlot.CanHoldItem(slot.Item)) {
                                        theSlot.SwapWith(slot);
                                        break;
                                    }
                                }
                            }
                            else {
                                slot.UseItem();
                            }
                        }
                    }

                    // Same rule as hotkey 1, on the next slot index.
                    if (_useSlot7.Down(Scene)) {
                        var slot = Player.Slots[10 + backpackOffset];
                        if (!slot.Item.IsBlank) {
                            if (slot.Item.Data is EquipmentData && !slot.Item.Data.Consumable) {
                                for (var i = 0; i < 4; i++) {
                                    var theSlot = Player.Slots[i];
                                    if (theSlot.CanHoldItem(slot.Item)) {
                                        theSlot.SwapWith(slot);
                                        break;
                                    }
                                }
                            }
                            else {
                                slot.UseItem();
                            }
                        }
                    }

                    // Same rule as hotkey 1, on the next slot index.
                    if (_useSlot8.Down(Scene)) {
                        var slot = Player.Slots[11 + backpackOffset];
                        if (!slot.Item.IsBlank) {
                            if (slot.Item.Data is EquipmentData && !slot.Item.Data.Consumable) {
                                for (var i = 0; i < 4; i++) {
                                    var theSlot = Player.Slots[i];
                                    if (theSlot.CanHoldItem(slot.Item)) {
                                        theSlot.SwapWith(slot);
                                        break;
                                    }
                                }
                            }
                            else {
                                slot.UseItem();
                            }
                        }
                    }

                    // The potion slot is activated only when a player exists, PotionIndex is not
                    // -1 and current health is below the Health stat, so a key press at full
                    // health does nothing.
                    if (_consumeHpPot.Down(Scene)) {
                        if (World.Shared?.Player != null &&
                            World.Shared.Player.PotionIndex != -1) {
                            var player = World.Shared.Player;
                            if (player.Health < player.GetStat(PlayerStat.Health)) {
                                Player
                                    .Slots[World.Shared.Player.PotionIndex]
                                    .Activate();
                            }
                        }
                    }

                    // True only on the frame the binding goes down, not while it is held.
                    Activate = _activate.Down(Scene);
                    if (_resetCamera.Down(Scene)) {
                        World.Shared?.SetWorldRotation(0.0f);
                    }

                    if (_offSetCamera.Down(Scene)) {
                        World.Shared?.SetCameraOffset();
                    }

                    if (_autoFireKey.Down(Scene)) {
                        _autoFire = !_autoFire;
                    }

                    // Inventory and emote wheel handling need a GameScene; in any other scene both
                    // bindings are ignored.
                    if (Scene is GameScene ls) {
                        var ui = ls.GameUI as DesktopUI;
                        if (_toggleInventory.Down(Scene))
                            ui.ToggleInventory();
                        // True only once LogicTotal is more than 200 past ChatClosedTime, so the
                        // wheel cannot open just after chat closes.
                        var chatClosedRecently =
                            time.LogicTotal > DesktopUI.ChatClosedTime + 200.0f;
                        // The else branch calls HideEmoteWheel on every frame the wheel is not
                        // held.
                        if (_emoteWheel.Held(Scene) && chatClosedRecently) {
                            if (!_heldEmoteWheelAlready) {
                                _heldEmoteWheelAlready = true;
                                ui.ShowEmoteWheel();
                            }
                        }
                        else {
                            _heldEmoteWheelAlready = false;
                            ui.HideEmoteWheel();
                        }
                    }

                    WorldScaleHeld = _worldScaleZoom.Held(Scene);
                    // Zoom needs both a scroll and the zoom binding held. The step is ScrollDelta
                    // / 12 times ScrollSensitivity, clamped to 50..150; e.g. delta 120,
                    // sensitivity 1 and scale 100 give 110, while scale 145 clamps to 150.
                    if (Math.Abs(Scene.ScrollDelta) > 0.0f &&
                        WorldScaleHeld &&
                        !OptionsMenu.Opened) {
                        var modifier = Scene.ScrollDelta / 12.0f;
                        modifier *= Scene.ScrollSensitivity;
                        var currentScale = Prefs.world_scale;
                        var toScale = currentScale + modifier;
                        toScale = Math.Max(50.0f, Math.Min(150.0f, toScale));

                        // Skips the animation when clamping leaves the scale unchanged, e.g.
                        // scrolling up at 150.
                        if (Math.Abs(currentScale - toScale) > 0.0f) {
                            // Eases from the current to the target scale over 0.2 with QuadOut;
                            // each step writes Prefs.world_scale and notifies the world so it can
                            // react to the new scale.
                            RunAction(NodeAction.AnimateValue(currentScale, toScale,
                                StepModifier.QuadOut,
                                0.2f, (scale) => {
                                    Prefs.world_scale = scale;
                                    World.Shared.WorldScaleChanged();
                                }));
                        }
                    }

                    if (_useAbility.Down(Scene)) {
                        var player = World.Shared?.Player;
                        if (player != null) {
                            // Returning here ends Update for this frame, so the shooting and
                            // aim-marker steps below do not run when item 1 is blank or is not
                            // equipment.
                            if (player.Items[1].IsBlank) return;
                            var item = player.Items[1];
                            var eData = item.Data as EquipmentData;
                            if (eData is null) return;
                            if (player.CanUseAbility(eData, true)) {
                                // The ability targets the mouse position converted from screen to
                                // world coordinates.
                                var pos = World.Shared.ScreenToWorldPoint(new Vector3(
                                    Scene.GetMousePosition(), 0.0f));
                                player.UseAbility(new GamePoint(pos.X, pos.Y));
                            }
                        }
                    }
                }
            }
            else if (_moveUp.Down(Scene) || _moveDown.Down(Scene) ||
                _moveLeft.Down(Scene) || _moveRight.Down(Scene)) {
                Moving = false;
            }

            // Holding the mouse gives Shooting with AutoShooting false; auto-fire alone gives both
            // true; neither gives both false.
            Shooting = _mouseHeld || _autoFire;
            AutoShooting = _autoFire && !_mouseHeld;
            if (Shooting) {
                CalcShootAngle();
            }

            // While an aim request is pending the marker tracks the mouse and spins at
            // Rotation_Speed; mouse button 1 hides it and drops the callback without calling it.
            if (_aimCallback != null) {
                _aimAssist.Position = new Vector3(Scene.GetMousePosition(), 0.0f);
                _aimAssist.Rotation -= time.ElapsedSec * Rotation_Speed;
                if (Scene.GetMouseDown(1)) {
                    _aimAssist.Hidden = true;
                    _aimCallback = null;
                }
            }
        }

        /// <summary>
        /// Shows the marker and stores the callback, replacing any pending one; it is answered on
        /// the next TouchBegan.
        /// </summary>
        public override void Aim(Action<Vector2> point) {
            _aimAssist.Hidden = false;
            _aimCallback = point;
        }

        /// <summary>
        /// Keeping Size equal to the scene keeps the centre used by CalcShootAngle correct after a
        /// resize.
        /// </summary>
        public override void SceneResized(int width, int height) {
            base.SceneResized(width, height);
            Size = new Vector2(width, height);
        }

        /// <summary>
        /// A press starts shooting at once and recomputes ShootAngle before Update runs. A pending
        /// aim callback gets the pressed world point if World.Shared exists, and is cleared either
        /// way.
        /// </summary>
        public override void TouchBegan(TouchLocation touch) {
            base.TouchBegan(touch);
            _mouseHeld = true;
            CalcShootAngle();
            if (_aimCallback != null) {
                _aimAssist.Hidden = true;
                if (World.Shared != null) {
                    var pos = World.Shared.ScreenToWorldPoint(new Vector3(
                        Scene.GetMousePosition(), 0.0f));
                    _aimCallback.Invoke(new Vector2(pos.X, pos.Y));
                }
                _aimCallback = null;
            }
        }

        /// <summary>
        /// Releasing ends mouse shooting on the next Update; auto-fire, if on, keeps Shooting true.
        /// </summary>
        public override void TouchEnded(TouchLocation touch, bool contains) {
            base.TouchEnded(touch, contains);
            _mouseHeld = false;
        }

        /// <summary>
        /// Measures the mouse from the node's centre; e.g. Size 800x600 and mouse (500, 300) give
        /// (100, 0). With the camera offset on, Y grows by Camera_Offset_Amount times
        /// BaseNodeScale, and the resulting vector becomes ShootAngle.
        /// </summary>
        private void CalcShootAngle() {
            var clickedPos = Scene.MousePosition - (Size / 2.0f);
            if (World.Shared != null) {
                var world = World.Shared;
                if (world.CameraOffset) {
                    clickedPos.Y += World.Camera_Offset_Amount * world.BaseNodeScale;
                }
            }
            ShootAngle = new Angle(new GamePoint(clickedPos.X, clickedPos.Y));
        }
    }
}
