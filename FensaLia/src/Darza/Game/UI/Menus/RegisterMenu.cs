/*
 * Presents a modal email/password registration form (or account linking) over a dimmed backdrop.
 * The constructor lays out three text fields, an error line and Close/Register buttons inside a
 * frame that slides into place. Register is reached only through the Terms of Service alert. It
 * validates the input, then calls Api.RegisterAsync without blocking, and it hands its result back
 * only through the _error, _errorOccurred, _registerSuccessful and _accessToken fields. Update
 * reads those fields each frame: on success it invokes the caller's callback with the token and
 * closes, and on failure it shows the message. Update also lifts the frame above the on-screen
 * keyboard.
 */
using FensaLia.Darza.Game.UI.Alerts;
using FensaLia.Darza.Networking;
using FensaLia.Data;
using FensaLia.Graphics;
using WelleMex.WebResponses;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using FensaLia.Nodes.Interfaces;
using JalbeVia.Structures;
using Microsoft.Xna.Framework;
using System;
using System.Text.RegularExpressions;
using WelleMex;
using Microsoft.Xna.Framework.Input.Touch;
using TouchLocation = Microsoft.Xna.Framework.Input.Touch.TouchLocation;

namespace FensaLia.Darza.Game.UI.Menus;

public class RegisterMenu : SpriteNode
{
    public TextFieldNode _email, _password, _passwordVerify;
    private readonly LabelNode _errorLabel;
    private readonly SpriteNode _frame;

    /// <summary>
    /// Receives the access token returned by a successful registration.
    /// </summary>
    private readonly Action<string> _successCallback;
    private string _accessToken;
    private LoadingDots _dots;
    private string _error;
    /// <summary>
    /// Flags set by Register and consumed in Update, so UI changes happen on the update loop rather
    /// than after the await.
    /// </summary>
    private bool _errorOccurred, _registerSuccessful;
    /// <summary>
    /// Set once the frame has been moved for the keyboard; Update uses it to put the frame back
    /// afterwards.
    /// </summary>
    private bool _keyboardShown;
    public RegisterMenu(Vector2 screenSize, bool linking, Action<string> successCallback) : base(
        TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Square)
    {
        _successCallback = successCallback;
        Touchable = true;
        SampleState = SampleStates.Point;
        Size = screenSize;
        Color = Color.Black * 0.4f;

        Vector2 frameSize;
        if (DarzaWindow.IsMobile)
        {
            // On mobile the frame is sized from the screen height, e.g. a 720-high screen gives
            // (480, 360) × 1.3 = (624, 468).
            frameSize = new Vector2(screenSize.Y * 2 / 3f, screenSize.Y * 0.5f) * 1.3f;
        }
        else
        {
            frameSize = new Vector2(423, 500) * 1.29f;
        }

        _frame = TextureManager.LocalSprites.CreateFrame();
        // The visible frame is 150 shorter than frameSize, but the content node below is sized
        // from the full frameSize.
        _frame.Size = frameSize - new Vector2(0, 150);
        _frame.Touchable = true;
        _frame.Color = new Color(0.6f, 0.6f, 0.6f, 1);
        _frame.Alpha = 0;
        _frame.Position.Y -= 50;
        _frame.RunAction(NodeAction.FadeIn(0.4f, StepModifier.CosEaseInOut));
        _frame.RunAction(NodeAction.MoveYTo(0, StepModifier.CosEaseInOut, 0.4f));
        AddChild(_frame);

        float margin = 26f;
        Node frameContent = new Node();
        // Inset by the margin from the top-left, because ParentAnchor (0,1) pins the content to
        // the frame's top and children go downward with negative Y.
        frameContent.Position = new Vector3(margin, -margin, 0);
        frameContent.Size = new Vector2(frameSize.X - margin * 2, frameSize.Y - margin * 2);
        frameContent.ParentAnchor = new Vector2(0, 1);
        _frame.AddChild(frameContent);

        // Each field is 12% of the content height. Its text line is the box height minus 32, so it
        // needs boxes taller than 32.
        Vector2 boxSize = new Vector2(frameContent.Size.X, frameContent.Size.Y * 0.12f);
        float lineHeight = boxSize.Y - 32;
        _email = TextureManager.LocalSprites.CreateTextField(boxSize, lineHeight);
        _email.Placeholder = "Email";
        _email.Origin = new Vector2(0, 1);
        // Enter moves focus email → password → verify, and on the last field it opens the same
        // Terms of Service prompt as the Register button.
        _email.OnEnter = () => Scene.Focus(_password);
        frameContent.AddChild(_email);

        _password = TextureManager.LocalSprites.CreateTextField(boxSize, lineHeight);
        _password.Placeholder = "Password (Min 8 chars)";
        _password.Origin = new Vector2(0, 1);
        _password.SecureText = true;
        // Fields are spaced 1.4 box heights apart: y = 0, -1.4b and -2.8b.
        _password.Position = new Vector3(0, -boxSize.Y * 1.4f, 0);
        _password.OnEnter = () => Scene.Focus(_passwordVerify);
        frameContent.AddChild(_password);

        _passwordVerify = TextureManager.LocalSprites.CreateTextField(boxSize, lineHeight);
        _passwordVerify.Placeholder = "Verify Password";
        _passwordVerify.Origin = new Vector2(0, 1);
        _passwordVerify.SecureText = true;
        _passwordVerify.Position = new Vector3(0, -boxSize.Y * 1.4f * 2, 0);
        _passwordVerify.OnEnter = () => RegisterTouched(null, default, true);
        frameContent.AddChild(_passwordVerify);

        FocusableGroup = new IFocusable[]
            {_email, _password, _passwordVerify};

        _errorLabel = new LabelNode();
        _errorLabel.Font = GameFont.Jaunt32;
        _errorLabel.Origin = new Vector2(0, 1);
        // Scaled so the text is 40% of a box height. ParagraphWidth is divided by the same scale
        // so that, after scaling, lines wrap at the content width.
        float s = boxSize.Y * 0.4f / 40;
        _errorLabel.Scale = new Vector3(s);
        _errorLabel.Position =
            new Vector3(boxSize.Y * 0.26f, _passwordVerify.Position.Y - boxSize.Y * 1.1f, 0);
        _errorLabel.Color = new Color(0.7f, 0, 0, 1);
        _errorLabel.ParagraphWidth = frameContent.Size.X / s;
        _errorLabel.Text = "";
        frameContent.AddChild(_errorLabel);

        s = boxSize.Y * 0.6f;
        LabelNode cancelLabel = new LabelNode();
        cancelLabel.Font = GameFont.Jaunt32;
        cancelLabel.Bold = true;
        cancelLabel.Touchable = cancelLabel.TouchColorShift = true;
        cancelLabel.ScaleTo(s);
        // Both buttons sit 150 above the content's bottom edge, at 30% and 70% of its width.
        cancelLabel.Position = new Vector3(frameContent.Size.X * 0.3f, -frameContent.Size.Y + 150, 0);
        cancelLabel.Origin = new Vector2(0.5f, 0);
        cancelLabel.OnTouchEnd = CloseTouched;
        cancelLabel.Text = "Close";
        cancelLabel.SampleState = SampleStates.Point;
        frameContent.AddChild(cancelLabel);

        LabelNode registerLabel = new LabelNode();
        registerLabel.Font = GameFont.Jaunt32;
        registerLabel.Bold = true;
        registerLabel.Touchable = registerLabel.TouchColorShift = true;
        registerLabel.ScaleTo(s);
        registerLabel.Position = new Vector3(frameContent.Size.X * 0.7f, -frameContent.Size.Y + 150, 0);
        registerLabel.Origin = new Vector2(0.5f, 0);
        registerLabel.OnTouchEnd = RegisterTouched;
        registerLabel.Text = linking ? "Link" : "Register";
        registerLabel.SampleState = SampleStates.Point;
        frameContent.AddChild(registerLabel);
    }

    protected override void OnAddToScene(Scene scene)
    {
        base.OnAddToScene(scene);
        // Focus starts on the email field.
        scene.Focus(_email);
    }

    private async void Register()
    {
        // UI calls are routed through RunOnMainThread because this method keeps running after an
        // await.
        DarzaWindow.RunOnMainThread(Scene.Unfocus);
        string email = _email.Text;
        string password = _password.Text;
        string password2 = _passwordVerify.Text;

        // Checks run in order (email, then password length, then match), and only the first
        // failure is reported.
        _error = CheckEmail(email);
        if (_error != null)
        {
            _errorOccurred = true;
            return;
        }

        _error = CheckPassword(password);
        if (_error != null)
        {
            _errorOccurred = true;
            return;
        }

        // An ordinal comparison, so the two entries must match exactly, including case.
        if (!password.Equals(password2, StringComparison.Ordinal))
        {
            _error = "Passwords do not match";
            _errorOccurred = true;
            return;
        }

        DarzaWindow.RunOnMainThread(() =>
        {
            _dots = new LoadingDots(Size);
            _dots.Layer = int.MaxValue;
            AddChild(_dots);
        });
        // An existing stored access token stops the request and shows an alert instead.
        if (!string.IsNullOrWhiteSpace(Prefs.access_token))
        {
            Alert.PresentOkay(Scene, "Error Occurred", "You are already registered.");
            return;
        }

        RegisterResponse response = await Api.RegisterAsync(email, password);

        if (response == null || !response.Success)
        {
            _error = "Error occurred.";
            if (response != null)
            {
                _error = response.ErrorMessage;
            }

            _errorOccurred = true;
            return;
        }

        _accessToken = response.AccessToken;
        _registerSuccessful = true;
    }

    public override void Update(ClientTime time)
    {
        base.Update(time);
        // Success takes priority: the dots are removed, the token is passed to the callback and
        // the menu closes.
        if (_registerSuccessful || _errorOccurred)
        {
            _dots?.RemoveFromParent();
            if (_registerSuccessful)
            {
                _successCallback.Invoke(_accessToken);
                Close();
            }
            else if (_errorOccurred)
            {
                // The flag is cleared so that the message is applied once per failure.
                _errorOccurred = false;
                _errorLabel.Text = _error;
            }
        }

        if (DarzaWindow.Broker.KeyboardShown && FocusableGroup != null)
        {
            Node f = null;
            // Finds the field that has focus; if none has focus, the frame is not moved.
            foreach (var fo in FocusableGroup)
            {
                if (fo.Focused)
                {
                    f = (Node)fo;
                    break;
                }
            }

            if (f != null)
            {
                float height = DarzaWindow.Broker.KeyboardHeight;
                float available = Size.Y - height;
                // Lifts the focused field to 70% of the way up the space above the keyboard. For
                // example, with Size.Y 1000 and a 400 keyboard: available 600, desired 820, change
                // 320. Fields with more negative Y values then push the frame higher.
                float desired = height + available * 0.7f;

                float change = desired - Size.Y / 2f;

                _frame.Position = new Vector3(0,
                    -_frame.Size.Y / 2 - f.Position.Y + change, 0);
                _keyboardShown = true;
            }
        }
        else if (_keyboardShown)
        {
            // After the keyboard has been shown once, every frame without it resets the frame to
            // the origin.
            _frame.Position = new Vector3(0, 0, 0);
        }
    }

    private void CloseTouched(Node node, TouchLocation touchLocation, bool contains)
    {
        // Closes only when the touch ends on the label.
        if (contains) Close();
    }

    private void Close()
    {
        Parent.RemoveChild(this);
    }

    private void RegisterTouched(Node node, TouchLocation touchLocation, bool contains)
    {
        if (contains)
        {
            Alert.PresentWithTOS(Scene, "Registration", "By registering, you agree to the Terms of Service:",
                n =>
                {
                    // Button index 0 is "Register". The TOS flag is stored and flushed before the
                    // request starts, and "Cancel" does nothing.
                    if (n == 0)
                    {
                        Prefs.tos_opened = true;
                        GameSettings.Flush();
                        Register();
                    }
                }, "Register", "Cancel");
        }
    }

    private string CheckPassword(string password)
    {
        // Null, empty or shorter than 8 characters fails, so "abcdefgh" passes.
        if (string.IsNullOrEmpty(password) || password.Length < 8)
            return "Password must have at least 8 characters";
        return null;
    }

    private string CheckEmail(string email)
    {
        // Requires a local part of allowed characters in dot-separated runs, an "@", then one or
        // more dot-terminated domain labels and a final label. Labels may contain hyphens but
        // cannot start or end with one.
        if (string.IsNullOrEmpty(email) || !Regex.IsMatch(email, @"\A(?:[A-Za-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[A-Za-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[A-Za-z0-9](?:[A-Za-z0-9-]*[A-Za-z0-9])?\.)+[A-Za-z0-9](?:[A-Za-z0-9-]*[A-Za-z0-9])?)\Z"))
            return "Invalid email";
        return null;
    }

    public override void TouchBegan(TouchLocation touch)
    {
        base.TouchBegan(touch);
        // Any touch began that is delivered to this backdrop node closes the whole menu.
        Close();
    }

    public override void SceneResized(int width, int height)
    {
        base.SceneResized(width, height);
        // Only the backdrop follows the new scene size; the frame keeps its layout.
        Size = new Vector2(width, height);
    }
}
