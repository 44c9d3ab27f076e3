/*
 * Shows a modal email-and-password form over a dimmed screen and trades the credentials for an
 * access token. The async Login and ForgotPasswordTouched handlers only add loading dots
 * themselves; their outcomes go into _error, _receivedResponse, _loginSuccessfull and
 * _accessToken. Update applies those on a later frame: an error goes to the red label, and a
 * success passes the token to the callback and removes the menu. Update also moves the frame up
 * while an on-screen keyboard is shown for a focused field, and any touch that begins on this node
 * closes the menu.
 */
namespace FensaLia.Darza.Game.UI.Menus
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input.Touch;
    using JalbeVia.Structures;
    using FensaLia.Data;
    using FensaLia.Darza.Networking;
    using FensaLia.Graphics;
    using FensaLia.Nodes;
    using FensaLia.Nodes.Actions;
    using FensaLia.Nodes.Interfaces;
    using WelleMex.WebResponses;

    public class LoginMenu : SpriteNode
    {
        public TextFieldNode Email;
        public TextFieldNode Password;
        private readonly LabelNode _errorLabel;
        private readonly SpriteNode _frame;
        /// <summary>
        /// Written by the async handlers and consumed by Update.
        /// </summary>
        private bool _receivedResponse;
        private string _error;
        private bool _loginSuccessfull;
        private string _accessToken;
        private LoadingDots _dots;
        /// <summary>
        /// Marks that the frame was moved for the keyboard, so it is reset only once after the
        /// keyboard hides.
        /// </summary>
        private bool _keyboardWasShown;
        private readonly Action<string> _successCallback;

        public LoginMenu(Vector2 screenSize, Action<string> successCallback) : base(
            TextureManager.LocalTextures.UI,
            TextureManager.LocalSprites.Square)
        {
            _successCallback = successCallback;
            Touchable = true;
            SampleState = SampleStates.Point;
            Size = screenSize;
            Color = Color.Black * 0.4f;

            Vector2 frameSize;
            // On mobile the size comes from the screen height: 1080 high gives 936 by 702. The
            // desktop size is fixed at about 545.67 by 645.
            if (DarzaWindow.IsMobile) frameSize = new Vector2(screenSize.Y * 0.6666667f, screenSize.Y * 0.5f) * 1.3f;
            else frameSize = new Vector2(423, 500) * 1.29f;

            _frame = TextureManager.LocalSprites.CreateFrame();
            // The frame is 150 shorter than frameSize, but the panel below is still sized from
            // frameSize.
            _frame.Size = frameSize - new Vector2(0, 150);
            _frame.Touchable = true;
            _frame.Color = new Color(0.6f, 0.6f, 0.6f, 1f);
            _frame.Alpha = 0;
            // The frame starts 50 lower and transparent, then fades in and moves to Y 0 over 0.4
            // seconds.
            _frame.Position.Y -= 50;
            _frame.RunAction(NodeAction.FadeIn(0.4f, StepModifier.LinearIn, 1f));
            _frame.RunAction(NodeAction.MoveYTo(0, StepModifier.LinearIn, 0.4f));
            AddChild(_frame);


            float yOffset = 26f;
            var panel = new Node();
            // Inset by 26 on each side of frameSize and anchored at the frame's (0, 1) corner.
            panel.Position = new Vector3(yOffset, -yOffset, 0f);
            panel.Size = new Vector2(frameSize.X - yOffset * 2, frameSize.Y - yOffset * 2);
            panel.ParentAnchor = new Vector2(0f, 1f);
            _frame.AddChild(panel);

            var storySize = new Vector2(panel.Size.X, panel.Size.Y * 0.12f);
            // Each field is 12% of the panel height, and the text is 32 smaller. A 593-high
            // desktop panel gives fields 71.16 high with 39.16 text.
            float textSize = storySize.Y - 32;
            Email = TextureManager.LocalSprites.CreateTextField(storySize, textSize, false);
            Email.Placeholder = "Email";
            Email.Origin = new Vector2(0f, 1f);
            Email.OnEnter = () => Scene.Focus(Password);
            panel.AddChild(Email);

            Password = TextureManager.LocalSprites.CreateTextField(storySize, textSize, false);
            Password.Placeholder = "Password";
            Password.Origin = new Vector2(0f, 1f);
            Password.SecureText = true;
            // Placed 1.4 field heights from Email, which leaves a gap of 0.4 field heights.
            Password.Position = new Vector3(0, -storySize.Y * 1.4f, 0);
            // Enter in Email moves focus to Password, and Enter in Password submits.
            Password.OnEnter = Login;
            Password.Secure = true;
            panel.AddChild(Password);

            // Update searches this group for the focused field while the keyboard is up.
            FocusableGroup = new IFocusable[] {Email, Password};

            // The scale is half the field height divided by 40, so 71.16 gives about 0.89. The
            // Close and Login labels below use 0.6 instead of 0.5.
            float textScale = storySize.Y * 0.5f / 40;
            var forgotPassword = new LabelNode();
            forgotPassword.Font = GameFont.Jaunt32;
            forgotPassword.Origin = new Vector2(0.5f, 0f);
            forgotPassword.Touchable = forgotPassword.TouchColorShift = true;
            forgotPassword.Scale = new Vector3(textScale, textScale, textScale);
            forgotPassword.Position = new Vector3(panel.Size.X * 0.5f, -panel.Size.Y + 225 + forgotPassword.ScaledSize.Y, 0);
            forgotPassword.OnTouchEnd = ForgotPasswordTouched;
            forgotPassword.Text = "Forgot Password";
            panel.AddChild(forgotPassword);

            _errorLabel = new LabelNode();
            _errorLabel.Font = GameFont.Jaunt32;
            _errorLabel.Origin = new Vector2(0.5f, 0f);
            _errorLabel.Scale = new Vector3(textScale, textScale, textScale);
            _errorLabel.Position = new Vector3(panel.Size.X * 0.5f, -panel.Size.Y + 300 + forgotPassword.ScaledSize.Y, 0);
            _errorLabel.Color = new Color(0.7f, 0f, 0f, 1f);
            _errorLabel.ParagraphWidth = panel.Size.X / textScale;
            _errorLabel.Text = "";
            panel.AddChild(_errorLabel);

            textScale = storySize.Y * 0.6f / 40;
            var close = new LabelNode();
            close.Font = GameFont.Jaunt32;
            close.Bold = true;
            close.Touchable = close.TouchColorShift = true;
            close.Scale = new Vector3(textScale, textScale, textScale);
            close.Position = new Vector3(panel.Size.X * 0.333f, -panel.Size.Y + 150, 0);
            close.Origin = new Vector2(0.5f, 0f);
            close.OnTouchEnd = CloseTouched;
            close.Text = "Close";
            panel.AddChild(close);

            var login = new LabelNode();
            login.Font = GameFont.Jaunt32;
            login.Bold = true;
            login.Touchable = login.TouchColorShift = true;
            login.Scale = new Vector3(textScale, textScale, textScale);
            login.Position = new Vector3(panel.Size.X * 0.666f, -panel.Size.Y + 150, 0);
            login.Origin = new Vector2(0.5f, 0f);
            login.OnTouchEnd = LoginTouched;
            login.Text = "Login";
            panel.AddChild(login);
        }

        private async void Login()
        {
            Scene.Unfocus();
            var email = Email.Text;
            var password = Password.Text;

            // A blank or whitespace-only email is rejected, but the password is rejected only when
            // empty, so a whitespace password is sent. These failures skip the API, and Update
            // shows the message.
            if (string.IsNullOrWhiteSpace(email))
            {
                _error = "Invalid email entered";
                _receivedResponse = true;
                return;
            }

            if (string.IsNullOrEmpty(password))
            {
                _error = "Invalid password entered";
                _receivedResponse = true;
                return;
            }

            // The dots sit on the highest layer while the request runs. Update removes them once
            // _receivedResponse is set; after a success they stay, because the whole menu is
            // removed.
            _dots = new LoadingDots(Size);
            _dots.Layer = int.MaxValue;
            AddChild(_dots);

            // Value carries the token on success and the error text otherwise.
            var jwt = await Api.LoginAsync(email, password);

            if (jwt == null)
            {
                _error = "Unknown error occurred";
                _receivedResponse = true;
                return;
            }

            if (jwt.Success)
            {
                _accessToken = jwt.Value;
                _loginSuccessfull = true;
            }
            else
            {
                _error = jwt.Value;
                _receivedResponse = true;
            }
        }

        protected override void OnAddToScene(Scene scene)
        {
            base.OnAddToScene(scene);
            scene.Focus(Email);
        }

        private void CloseTouched(Node n, TouchLocation t, bool c)
        {
            if (!c) return;
            Close();
        }

        private void LoginTouched(Node n, TouchLocation t, bool c)
        {
            if (!c) return;
            Login();
        }

        public override void Update(ClientTime time)
        {
            base.Update(time);

            // The flag is cleared before the label is set, so each result is shown once.
            if (_receivedResponse)
            {
                _receivedResponse = false;
                if (_dots != null) RemoveChild(_dots);
                _errorLabel.Text = _error;
            }

            // The token is handed to the callback before the menu leaves its parent.
            if (_loginSuccessfull)
            {
                _successCallback.Invoke(_accessToken);
                Parent.RemoveChild(this);
            }

            // The frame's Y comes from the keyboard height, a 0.7 bias over the visible height,
            // and the focused field's Y. For Size.Y 1000 and a 400 keyboard, the visible height is
            // 600 and the offset is 400 + 420 - 500 = 320, so Y = -half frame height - field Y +
            // 320.
            if (DarzaWindow.Broker.KeyboardShown && FocusableGroup != null)
            {
                Node focused = null;
                foreach (var focusable in FocusableGroup)
                {
                    if (!focusable.Focused) continue;
                    focused = (Node) focusable;
                    break;
                }

                // Returning here also skips the reset branch, so the frame stays put until the
                // keyboard hides.
                if (focused == null) return;

                float screenHeight = DarzaWindow.Broker.KeyboardHeight;
                float worldHeight = Size.Y - screenHeight;
                const float bias = 0.7f;
                var actualOffsetY = screenHeight + worldHeight * bias - Size.Y * 0.5f;
                _frame.Position = new Vector3(0f, -_frame.Size.Y * 0.5f - focused.Position.Y + actualOffsetY, 0f);
                _keyboardWasShown = true;
            }
            else if (_keyboardWasShown)
            {
                _keyboardWasShown = false;
                _frame.Position = new Vector3(0f, 0f, 0f);
            }
        }

        private async void ForgotPasswordTouched(Node n, TouchLocation t, bool c)
        {
            // An email is required first; the message reaches the label through Update, as login
            // errors do.
            if (!c) return;
            var email = Email.Text;
            if (string.IsNullOrWhiteSpace(email))
            {
                _error = "Enter your email first";
                _receivedResponse = true;
                return;
            }

            // Dots are swapped in on the main thread, replacing any left over from an earlier
            // request.
            DarzaWindow.RunOnMainThread(() =>
            {
                if (_dots != null) RemoveChild(_dots);
                _dots = new LoadingDots(Size);
                _dots.Layer = int.MaxValue;
                AddChild(_dots);
            });

            // Both outcomes set _error, so the success notice also appears in the red error label.
            // Update then removes the dots.
            var success = await Api.ForgotAsync(email);
            if (!success)
            {
                _error = "Error occured while sending forgot password.";
            }
            else
            {
                _error = "Recovery email sent. Allow up to 10 minutes for the email to deliver";
            }

            _receivedResponse = true;
        }

        /// <summary>
        /// Any touch that begins on this node closes the menu.
        /// </summary>
        public override void TouchBegan(TouchLocation touch)
        {
            base.TouchBegan(touch);
            Close();
        }

        private void Close()
        {
            // No callback is raised here, so _successCallback runs only after a successful login.
            Parent.RemoveChild(this);
        }

        public override void SceneResized(int width, int height)
        {
            base.SceneResized(width, height);
            // Only the backdrop follows the window size; the frame and panel keep the sizes they
            // were built with.
            Size = new Vector2(width, height);
        }
    }
}
