/*
 * A setup scene where the player adjusts the mobile UI's left and right offsets with two sliders
 * while the bottom tab bar shows the result, then presses Play to start the game. Begin tries to
 * load a map into a World that is also published through World.Shared, then builds the UI. Each
 * slider change writes its value to Prefs, moves the tab bar and flushes settings. Play needs an
 * access token: it starts a connection through Queue, whose callback either raises a flag that
 * LateUpdate turns into a GameScene or returns to the main menu.
 */
using JalbeVia.Maps;
using JalbeVia.Structures;

using FensaLia.Darza.Game;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.UI;
using FensaLia.Darza.Game.UI.Alerts;
using FensaLia.Darza.Game.UI.Menus.OptionMenu.Components;
using FensaLia.Darza.Game.UI.Mobile;
using FensaLia.Darza.Networking;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;

using Microsoft.Xna.Framework;

using System.IO;

namespace FensaLia.Darza.Scenes
{
    public class ConfigureUIScene : Scene
    {
        /// <summary>
        /// Created in SetupUI and used by both offset handlers, so those handlers rely on SetupUI
        /// having run first.
        /// </summary>
        private MobileUI mobileUI;
        private World world;

        private bool playPressed;
        /// <summary>
        /// Set by ConnectCallback on success and cleared by LateUpdate, which then performs the
        /// scene change.
        /// </summary>
        private bool gotoGame;
        /// <summary>
        /// Loading indicator added on layer int.MaxValue when Play starts a connection.
        /// </summary>
        private LoadingDots dots;

        public ConfigureUIScene()
        {
        }

        public override void Begin(DarzaWindow window)
        {
            base.Begin(window);

            // When fail is true no World is built and World.Shared keeps whatever it held before;
            // the UI is set up either way.
            var mapBytes = FileVersions.LoadConfigureUIMap(out var fail);
            if (!fail)
            {
                RmapReader _mapData;
                // The stream is disposed as soon as the constructor returns, so any reading from
                // it has to happen inside RmapReader's constructor.
                using (MemoryStream ms = new MemoryStream(mapBytes))
                    _mapData = new RmapReader(ms);

                world = new World(this, _mapData);
                World.Shared = world;
            }

            SetupUI();
        }

        private void SetupUI()
        {
            // Show only the bottom tabs
            mobileUI = new MobileUI(this);
            mobileUI.ShowOnlyTabs();
            UI.AddChild(mobileUI);


            // The option stored under UIOffsetRight feeds UIOffsetRightChanged and drives the
            // slider anchored at y 0.55; the UIOffsetLeft option drives the slider at y 0.45.
            Option leftO = Prefs.LoadOption(Options.UIOffsetRight);
            leftO.OnValueChanged += UIOffsetRightChanged;
            Option rightO = Prefs.LoadOption(Options.UIOffsetLeft);
            rightO.OnValueChanged += UIOffsetLeftChanged;

            // Both sliders span -20 to 200 and are half the screen wide and an eighth of it tall,
            // e.g. 640 by 90 on a 1280x720 scene.
            var rightS = new SliderOption(null, -20, 200, leftO, new Vector2(Size.X * 0.5f, Size.Y * 0.125f), false);
            rightS.ParentAnchor = new Vector2(0.5f, 0.55f);
            UI.AddChild(rightS);

            var leftS = new SliderOption(null, -20, 200, rightO, new Vector2(Size.X * 0.5f, Size.Y * 0.125f), false);
            leftS.ParentAnchor = new Vector2(0.5f, 0.45f);
            UI.AddChild(leftS);

            // Top layer
            var topLayer = new GameObjectLayer();
            // Both layers are drawn at 0.8 scale, the top one centred at 75% of the height and the
            // bottom one at 25%.
            topLayer.Scale = new Vector3(0.8f);
            topLayer.ParentAnchor = new Vector2(0.5f, 0.75f);
            UI.AddChild(topLayer);

            // Bottom layer
            var bottomLayer = new GameObjectLayer();
            bottomLayer.Scale = new Vector3(0.8f);
            bottomLayer.ParentAnchor = new Vector2(0.5f, 0.25f);
            UI.AddChild(bottomLayer);


            // Header
            LabelNode header = new LabelNode();
            header.Font = GameFont.Jaunt32;
            header.Text = "Configure UI position to fit your device's screen";
            header.ScaleAspectHeight(Size.Y * 0.05f);
            // The action runs on the whole top layer, so everything in it eases up to scale 1.2
            // and back to 1 in an endless loop.
            topLayer.RunAction(NodeAction.RepeatForever(NodeAction.Sequence(NodeAction.ScaleTo(1.2F, StepModifier.EaseIn, 1.2F), NodeAction.ScaleTo(1, StepModifier.EaseOut, 1))));
            topLayer.AddChild(header);

            // Play
            LabelNode play = new LabelNode();
            play.Font = GameFont.Jaunt32;
            play.Text = "Play";
            play.ScaleAspectHeight(Size.Y * 0.15f);
            play.Touchable = true;
            play.TouchColorShift = true;
            play.OnTouchEnd = (n, t, end) =>
            {
                // Nothing happens unless the third argument is true.
                if (!end) return;

                // The host and the character (-1) are reset before the token check, so they change
                // even when play is refused.
                Client.CurrentHost = Prefs.preferred_server_host;
                Client.CurrentCharacter = -1;

                if (!string.IsNullOrWhiteSpace(Prefs.access_token))
                {
                    // The dots stay on screen until the connection callback replaces this scene.
                    dots = new LoadingDots(Size);
                    dots.Layer = int.MaxValue;
                    AddChild(dots);

                    // Continue
                    Queue.Connect(ConnectCallback);
                }
                else
                {
                    playPressed = false;

                    Alert.Present(this, "Register Required", "An account is required to be able to play", null,
                        new string[] { "Okay" });
                }

                // Set whether or not a token exists, so every Play press that gets past the first
                // check marks the UI as configured.
                Prefs.ui_configured = true;
            };
            bottomLayer.AddChild(play);
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);

            // Perform go to game
            if (gotoGame)
            {
                // Cleared before switching so the scene change is requested only once.
                gotoGame = false;
                DarzaWindow.SetScene(new GameScene(Prefs.access_token));
            }
        }

        /// <summary>
        /// Receives the result of Queue.Connect; success only raises gotoGame, leaving the switch
        /// to LateUpdate, while failure replaces this scene with the main menu at once.
        /// </summary>
        private void ConnectCallback(bool connected)
        {
            if (connected)
            {
                // Continue
                gotoGame = true;
            }
            else
            {
                // Cancel play
                DarzaWindow.SetScene(new MainMenuScene());
            }
        }

        private void UIOffsetLeftChanged(object value)
        {
            // The value has to be a boxed float or the unboxing throws InvalidCastException; the
            // cast truncates, so 37.8 stores 37.
            Prefs.ui_offset_left = (int)(float) value;
            mobileUI.SetOffsetLeft(Prefs.ui_offset_left);
            // Flush runs on every value change, not once when the scene ends.
            GameSettings.Flush();
        }

        private void UIOffsetRightChanged(object value)
        {
            Prefs.ui_offset_right = (int)(float) value;
            mobileUI.SetOffsetRight(Prefs.ui_offset_right);
            GameSettings.Flush();
        }
    }
}
