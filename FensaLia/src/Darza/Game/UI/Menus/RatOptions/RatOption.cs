/*
 * Builds the in-game options panel: a tabbed menu, the tab buttons it uses, and a scroll bar that
 * moves a content node. RatOptionsButton picks three sprites by color and shows one of them
 * according to its Selected flag and mouse hover. It reports touches through its OnButtonClicked
 * delegate. RatOptionsMenu places six such buttons on a panel, and four of them switch between
 * matching content nodes through ButtonClicked. RatScrollBar sizes its thumb from the ratio of
 * visible to total height. It turns wheel or drag movement of the thumb into a vertical offset of
 * the content it was given.
 */
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Scenes;
using FensaLia.Darza.Networking;
using JalbeVia.Data;
using JalbeVia.Tools;
using Microsoft.Xna.Framework.Graphics;

namespace FensaLia.Darza.Game.UI.Menus.RatOptions
{
    public class RatOption : SpriteNode
    {
        /// <summary>
        /// Only the InputOption constructor sets this to true; the Option constructor leaves it
        /// false.
        /// </summary>
        public bool input_option = false;
        public RatOption(string title, InputOption inputOption) : base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Option_Background)
        {
            input_option = true;
        }

        public RatOption(string title, Option option) : base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Option_Background)
        {
        }
    }

    /// <summary>
    /// A tab-like button with three looks: normal, hovered, and touched or selected.
    /// </summary>
    public class RatOptionsButton : SpriteNode
    {
        public delegate void ButtonClicked();

        public ButtonClicked OnButtonClicked;


        /// <summary>
        /// Set by TouchBegan and cleared only by outside code, such as
        /// RatOptionsMenu.ButtonClicked. After setting or clearing it, callers must call
        /// UpdateSprite for the look to change.
        /// </summary>
        public bool Selected;
        private Sprite sprite;
        private Sprite highlighted_sprite;
        private Sprite touched;
        private bool mouse_over;

        /// <summary>
        /// The color argument chooses which set of three category sprites is loaded. The base
        /// texture is replaced by SetSprite below.
        /// </summary>
        public RatOptionsButton(string title, RatOptionColor color = RatOptionColor.Default) : base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Option_Category)
        {
            SampleState = SampleStates.Point;

            switch (color)
            {
                case RatOptionColor.Default:
                    sprite = new Sprite(TextureManager.LocalSprites.Option_Category, TextureManager.LocalTextures.UI);
                    highlighted_sprite = new Sprite(TextureManager.LocalSprites.Option_Category_Highlighted, TextureManager.LocalTextures.UI);
                    touched = new Sprite(TextureManager.LocalSprites.Option_Category_Touched, TextureManager.LocalTextures.UI);
                    break;
                case RatOptionColor.Red:
                    sprite = new Sprite(TextureManager.LocalSprites.Red_Option_Category, TextureManager.LocalTextures.UI);
                    highlighted_sprite = new Sprite(TextureManager.LocalSprites.Red_Option_Category_Highlighted, TextureManager.LocalTextures.UI);
                    touched = new Sprite(TextureManager.LocalSprites.Red_Option_Category_Touched, TextureManager.LocalTextures.UI);
                    break;
                case RatOptionColor.Blue:
                    sprite = new Sprite(TextureManager.LocalSprites.Blue_Option_Category, TextureManager.LocalTextures.UI);
                    highlighted_sprite = new Sprite(TextureManager.LocalSprites.Blue_Option_Category_Highlighted, TextureManager.LocalTextures.UI);
                    touched = new Sprite(TextureManager.LocalSprites.Blue_Option_Category_Touched, TextureManager.LocalTextures.UI);
                    break;
                case RatOptionColor.Purple:
                    sprite = new Sprite(TextureManager.LocalSprites.Purple_Option_Category, TextureManager.LocalTextures.UI);
                    highlighted_sprite = new Sprite(TextureManager.LocalSprites.Purple_Option_Category_Highlighted, TextureManager.LocalTextures.UI);
                    touched = new Sprite(TextureManager.LocalSprites.Purple_Option_Category_Touched, TextureManager.LocalTextures.UI);
                    break;
                case RatOptionColor.Yellow:
                    sprite = new Sprite(TextureManager.LocalSprites.Yellow_Option_Category, TextureManager.LocalTextures.UI);
                    highlighted_sprite = new Sprite(TextureManager.LocalSprites.Yellow_Option_Category_Highlighted, TextureManager.LocalTextures.UI);
                    touched = new Sprite(TextureManager.LocalSprites.Yellow_Option_Category_Touched, TextureManager.LocalTextures.UI);
                    break;
            }

            // Starts in the normal look, since Selected and mouse_over are both false.
            SetSprite(sprite);

            Touchable = true;

            GameObjectLayer label_wrapper = new GameObjectLayer();

            AddChild(label_wrapper);

            LabelNode label = new LabelNode()
            {
                Font = GameFont.Jaunt32,
                Text = title,
            };

            // Sizes the title label by a target height of 16, so longer titles get wider rather
            // than shorter.
            label.ScaleAspectHeight(16);

            label_wrapper.AddChild(label);
        }

        public override void MouseEntered()
        {
            mouse_over = true;

            UpdateSprite();
        }

        public override void MouseExited()
        {
            mouse_over = false;

            UpdateSprite();
        }

        /// <summary>
        /// Selected takes priority over hover, so a selected tab keeps its touched look even when
        /// the pointer leaves it.
        /// </summary>
        public void UpdateSprite()
        {
            if (Selected)
            {
                SetSprite(touched);
            }
            else
            {
                if (mouse_over)
                {
                    SetSprite(highlighted_sprite);
                }
                else
                {
                    SetSprite(sprite);
                }
            }
        }

        public override void TouchBegan(TouchLocation touch)
        {
            Selected = true;

            UpdateSprite();
        }

        /// <summary>
        /// The callback runs before UpdateSprite, so the sprite shows any Selected change the
        /// callback made. The callback fires without checking contains, so a touch that ends
        /// outside the button still counts as a click.
        /// </summary>
        public override void TouchEnded(TouchLocation touch, bool contains)
        {
            OnButtonClicked?.Invoke();

            UpdateSprite();
        }
    }

    /// <summary>
    /// The options window, with four content tabs (Controls, Gameplay, Graphics, Audio) plus Menu
    /// and Close actions. Only one tab is selected at a time.
    /// </summary>
    public class RatOptionsMenu : SpriteNode
    {
        private RatOptionsButton controls_button;
        private RatOptionsButton gameplay_button;
        private RatOptionsButton graphics_button;
        private RatOptionsButton audio_button;
        private RatOptionsButton main_menu_button;
        private RatOptionsButton close_button;

        /// <summary>
        /// buttons and contents share indices 0–3. The id passed to ButtonClicked indexes both, so
        /// it must stay below Buttons_With_Content.
        /// </summary>
        private RatOptionsButton[] buttons;
        private Node[] contents;

        private SpriteNode options_main;

        private const int Buttons_With_Content = 4;
        /// <summary>
        /// -1 means no tab has been selected yet, so the first ButtonClicked has nothing to
        /// deselect.
        /// </summary>
        private int current_id = -1;

        public RatOptionsMenu() : base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Options_Background)
        {
            // Enlarges the background by 2 units on each axis beyond the size of its sprite.
            Size = new Vector2(Size.X + 2, Size.Y + 2);

            SampleState = SampleStates.Point;

            options_main = new SpriteNode(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Options_Main);
            options_main.SampleState = SampleStates.Point;
            options_main.ParentAnchor = new Vector2(0, 1);
            options_main.Origin = new Vector2(0, 1);
            // options_main is pinned by its top-left corner to the top-left of the background,
            // then offset by (-48, 113).
            options_main.Position = new Vector3(-48, 113, 0);

            AddChild(options_main);

            contents = new Node[Buttons_With_Content]
            {
                new Node(),
                new Node(),
                new Node(),
                new Node()
            };

            controls_button = new RatOptionsButton("Controls", RatOptionColor.Default);
            controls_button.ParentAnchor = new Vector2(0, 1);
            controls_button.Origin = new Vector2(0, 1);
            // The tabs sit 96 units apart on X, starting at 63: 63, 159, 255, 351, 447, 543.
            controls_button.Position = new Vector3(63, -61, 0);
            controls_button.OnButtonClicked = delegate { ButtonClicked(0); };
            gameplay_button = new RatOptionsButton("Gameplay", RatOptionColor.Default);
            gameplay_button.ParentAnchor = new Vector2(0, 1);
            gameplay_button.Origin = new Vector2(0, 1);
            gameplay_button.Position = new Vector3(159, -61, 0);
            gameplay_button.OnButtonClicked = delegate { ButtonClicked(1); };
            graphics_button = new RatOptionsButton("Graphics", RatOptionColor.Default);
            graphics_button.ParentAnchor = new Vector2(0, 1);
            graphics_button.Origin = new Vector2(0, 1);
            graphics_button.Position = new Vector3(255, -61, 0);
            graphics_button.OnButtonClicked = delegate { ButtonClicked(2); };
            audio_button = new RatOptionsButton("Audio", RatOptionColor.Default);
            audio_button.ParentAnchor = new Vector2(0, 1);
            audio_button.Origin = new Vector2(0, 1);
            audio_button.Position = new Vector3(351, -61, 0);
            audio_button.OnButtonClicked = delegate { ButtonClicked(3); };
            main_menu_button = new RatOptionsButton("Menu", RatOptionColor.Purple);
            main_menu_button.ParentAnchor = new Vector2(0, 1);
            main_menu_button.Origin = new Vector2(0, 1);
            main_menu_button.Position = new Vector3(447, -61, 0);
            // Menu and Close are outside the buttons array, so they never go through
            // ButtonClicked. Menu swaps the whole window scene.
            main_menu_button.OnButtonClicked = delegate { DarzaWindow.SetScene(new MainMenuScene()); };
            close_button = new RatOptionsButton("Close", RatOptionColor.Red);
            close_button.ParentAnchor = new Vector2(0, 1);
            close_button.Origin = new Vector2(0, 1);
            close_button.Position = new Vector3(543, -61, 0);
            // Close removes this menu from its parent node.
            close_button.OnButtonClicked = delegate { RemoveFromParent(); };

            buttons = new RatOptionsButton[Buttons_With_Content]
            {
                controls_button,
                gameplay_button,
                graphics_button,
                audio_button
            };

            options_main.AddChild(controls_button);
            options_main.AddChild(gameplay_button);
            options_main.AddChild(graphics_button);
            options_main.AddChild(audio_button);
            options_main.AddChild(main_menu_button);
            options_main.AddChild(close_button);

            SetupControlsOptions();
            SetupGameplayOptions();
            SetupAudioOptions();
            SetupChatOptions();


            // Selects the Controls tab at startup. It must run after buttons and contents exist,
            // because ButtonClicked indexes both arrays.
            ButtonClicked(0);
        }

        private void SetupControlsOptions()
        {

        }

        private void SetupGameplayOptions()
        {

        }

        private void SetupAudioOptions()
        {

        }

        private void SetupChatOptions()
        {

        }

        /// <summary>
        /// Hides the previous tab's content and moves that button back down by 2. It then shows the
        /// new content and raises the new button by 2. Clicking the tab that is already current
        /// applies +2 then -2, so it stays in place and stays selected.
        /// </summary>
        private void ButtonClicked(int id)
        {
            if(current_id != -1)
            {
                contents[current_id].Hidden = true;

                RatOptionsButton prev_current = buttons[current_id];

                prev_current.Selected = false;
                prev_current.Position.Y = prev_current.Position.Y + 2;
                prev_current.UpdateSprite();

            }

            current_id = id;

            contents[current_id].Hidden = false;

            RatOptionsButton new_current = buttons[current_id];

            new_current.Selected = true;
            new_current.Position.Y = new_current.Position.Y - 2;
            new_current.UpdateSprite();

            
        }

        /// <summary>
        /// Holding Left shrinks the uniform scale and holding Right grows it, by the frame's
        /// elapsed seconds. For example, holding Left for 0.5 s lowers each axis by 0.5.
        /// </summary>
        public override void Update(ClientTime time)
        {
            base.Update(time);

            if(Scene.GetKeyHeld(Keys.Left))
            {
                Scale = Scale - new Vector3(time.ElapsedSec, time.ElapsedSec, time.ElapsedSec);
            }
            else if(Scene.GetKeyHeld(Keys.Right))
            {
                Scale = Scale + new Vector3(time.ElapsedSec, time.ElapsedSec, time.ElapsedSec);
            }
        }
    }

    /// <summary>
    /// A vertical scroll track whose thumb position drives the Y position of a content node.
    /// </summary>
    public class RatScrollBar : SpriteNode
    {
        private Node content;

        private float display_height;
        private float total_height;

        private SpriteNode scroll_bar;
        private bool scroll_bar_touched;

        private Vector3 content_starting_pos;

        private Vector2 old_mouse_pos;

        public RatScrollBar(float displayHeight, float totalHeight, Node content) : base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Scroll_Bar_Background)
        {
            this.content = content;
            SampleState = SampleStates.Point;
            display_height = displayHeight;
            total_height = totalHeight;
            // The content's position at construction is the zero-scroll reference point. Later
            // offsets are added to this copy, not to the current position.
            content_starting_pos = content.Position;

            // Thumb height is the track height times the visible fraction. For example, display 50
            // of total 200 on a 100-high track gives a thumb 25 high.
            float scaleAmount = display_height / total_height; 

            scroll_bar = new SpriteNode(TextureManager.LocalSprites.CreateSquareSprite());
            scroll_bar.SampleState = SampleStates.Point;
            scroll_bar.Size = new Vector2(Size.X - 5.9f, Size.Y * scaleAmount);
            scroll_bar.Touchable = true;
            scroll_bar.ParentAnchor = new Vector2(0.5f, 1);
            scroll_bar.Origin = new Vector2(0.5f, 1);
            scroll_bar.TouchColorShift = true;
            scroll_bar.Position = new Vector3(0, -3, 0);

            scroll_bar.OnTouchBegan = (n, t) =>
            {
                scroll_bar_touched = true;
            };
            scroll_bar.OnTouchEnd = (n, t, c) =>
            {
                scroll_bar_touched = false;
            };

            AddChild(scroll_bar);

            // When everything fits, the thumb is hidden and scrolling leaves the content in place.
            if(display_height > total_height)
            {
                scroll_bar.Hidden = true;
            }
        }

        public override void OnScroll(float scroll, float delta)
        {
            base.OnScroll(scroll, delta);
            // Wheel delta is scaled by 0.1, so a delta of 120 moves the thumb 12 units.
            TryMoveScrollBar(delta * 0.1f);
        }

        /// <summary>
        /// Clamps the thumb between y = -3 (top) and -(track height - thumb height - 3) (bottom).
        /// It then moves the content in proportion. For a 100 track and 25 thumb, the range is -72
        /// to -3.
        /// </summary>
        private void TryMoveScrollBar(float distance)
        {  
            if (display_height >= total_height)
            {
                return;
            }

            float minimum_y = -1 * (Size.Y - scroll_bar.Size.Y - 3);
            float maximum_y = -3;

            Vector3 new_position = scroll_bar.Position;

            new_position.Y = Utils.Clamp(new_position.Y + distance, minimum_y, maximum_y);

            // 0 at the top and 1 at the bottom. With a bottom of -72, y = -37.5 gives 34.5 / 69,
            // which is 0.5.
            float fraction = (new_position.Y + 3) / (minimum_y + 3);

            scroll_bar.Position = new_position;

            // At fraction 1, the content shifts by total_height minus the scrollbar's scaled
            // height. For example, 200 - 100 = 100 brings the last part of the content into view.
            content.Position.Y = content_starting_pos.Y + (total_height * fraction) - (ScaledSize.Y * fraction);
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);

            if (scroll_bar_touched) 
            {
                Vector2 mouse_pos = Scene.GetMousePosition();

                float new_mouse_pos = mouse_pos.Y - old_mouse_pos.Y;

                // While the thumb is held, the frame-to-frame mouse Y change is divided by Scale.Y
                // to turn screen movement into local thumb movement.
                TryMoveScrollBar(new_mouse_pos / Scale.Y);
            }

            // Updated every frame, even when not dragging, so the first drag frame measures from
            // the previous frame and not from an old position.
            old_mouse_pos = Scene.GetMousePosition();
        }
    }
}
