/*
 * Builds the account screen: a Back label that fades to the main menu, a label showing whether the
 * account is linked to an email and, for an unlinked account, a Link Account button and a Recover
 * Account button that each open a full-screen overlay menu. Both overlay menus gather input
 * through the platform keyboard using Linker messages and check it locally. They then register a
 * PacketHandler callback for the response, send a request through Client.shared and show a
 * LoadingOverlay while waiting. A successful link reports the email back to the scene, which
 * updates the label and removes the link and recover controls. A successful recovery offers to
 * switch to the account that was found.
 */
using System;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Engine.Scenes;
using FensaLia.Main.Engine.Textures;
using FensaLia.Main.Src.CustomNodes;
using FensaLia.Main.Src.Menus.Settings;
using FensaLia.Networking;
using FensaLia.Networking.Packets;
using FensaLia.Networking.Packets.Clients;
using FensaLia.Networking.Packets.Servers;
using FensaLia.Networking.Packets.Utils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Main.Src.GameScenes
{
    public class AccountScene : Scene
    {
        /// <summary>
        /// linkedTo is the current linked email. Null, empty or whitespace means unlinked, and that
        /// decides both the label and whether the link and recover controls are built.
        /// </summary>
        public AccountScene(string linkedTo, Vector2 size) : base(size)
        {
            // The link callback below captures this local and overwrites it when a result arrives,
            // but the controls are built only from the value it has here.
            bool linked = !String.IsNullOrWhiteSpace(linkedTo);

            BackgroundSprite bg = new BackgroundSprite(this);
            addChild(bg);

            float backW = size.X / 4;
            LabelNode back = new LabelNode();
            back.textSize = size.Y * 0.08f;
            // backW - backW / 2 equals size.X / 8, so on an 800x480 scene the label sits at (100,
            // 48).
            back.position = new Vector2(backW - backW / 2, size.Y * 0.1f);
            back.text = "Back";
            back.bold = true;
            back.touchable = true;
            back.onTouchEnd = (Node n, TouchLocation t, bool c) =>
            {
                // Navigation happens only when the touch-end flag c is true. A false c leaves the
                // scene as it is.
                if (c)
                {
                    MainGame.FadeTo(new MainMenuScene(size));
                }
            };
            addChild(back);

            LabelNode linkedLabel = new LabelNode();
            linkedLabel.bold = true;
            linkedLabel.text = linked ? $"Account linked to: {linkedTo}" : "Your account is not linked to an email.";
            linkedLabel.hAlign = HorizontalAlignment.Left;
            linkedLabel.position = new Vector2(size.X * 0.08f, size.Y * 0.24f);
            // The label is green when linked and red when unlinked. The link callback repaints it
            // green when a link succeeds.
            linkedLabel.color = linked ? new Color(20, 255, 20) : new Color(255, 20, 20);
            linkedLabel.textSize = size.Y * 0.08f;
            addChild(linkedLabel);

            // The link and recover controls exist only for an unlinked account, and a successful
            // link disposes them.
            if (!linked)
            {
                Color norm = new Color(164, 164, 166);
                Color touched = new Color(134, 134, 136);

                // Recover Account adds a RecoverAccountMenu as a child overlay. The scene itself
                // stays as it is unless that menu switches accounts.
                Button recover = new Button("Recover Account", size.Y * .16f, () =>
                {
                    addChild(new RecoverAccountMenu(size));
                });
                recover.position = new Vector2(size.X * 0.08f, size.Y * 0.6f);
                recover.anchorPoint = new Vector2(0, 0.5f);
                addChild(recover);

                // The Link Account button is made of a tinted chatBubble sprite and a separate
                // label, with scaleRect passed as given. norm and touched are the tints shown
                // while idle and while a touch is held.
                SpriteNode btn = new SpriteNode(TextureLibrary.chatBubble);
                btn.touchable = true;
                btn.color = norm;
                btn.scaleRect = new Microsoft.Xna.Framework.Rectangle(19, 19, 12, 12);
                btn.onTouchBegan = (Node n, TouchLocation t) =>
                {
                    btn.color = touched;
                };
                // The label below is centered at position.X plus half the sprite's width, which
                // matches an X anchor of 0 placing position.X at the sprite's left edge.
                btn.anchorPoint = new Vector2(0, 0.5f);
                btn.position = new Vector2(size.X * 0.08f, size.Y * 0.4f);
                addChild(btn);

                LabelNode text = new LabelNode();
                text.bold = true;
                text.text = "Link Account";
                text.textSize = size.Y * 0.08f;
                text.color = new Color(75, 75, 77);
                // The label gets its text and is added before the sprite is sized, because the
                // sprite's size is derived from text.size.
                addChild(text);

                // Width is the text width plus 1.6 text sizes of padding, and height is twice the
                // text height. For text 200 wide with textSize 38.4, the sprite is 261.44 wide.
                // The label is then placed at the sprite's horizontal middle, which needs btn.size
                // to be set first.
                btn.size = new Vector2(text.size.X + text.textSize * 1.6f, text.size.Y * 2);
                text.position = new Vector2(btn.position.X + btn.size.X / 2, btn.position.Y);

                btn.onTouchEnd = (Node n, TouchLocation t, bool c) =>
                {
                    // The tint is restored on every touch end, whether or not c is true.
                    btn.color = norm;
                    if (c)
                    {
                        // open link email menu
                        addChild(new LinkEmailMenu(size, (email) =>
                        {
                            // Cancel reports an empty string, which leaves linked false and
                            // changes nothing. A non-empty email is stored in Globals, shown in
                            // the label, and the link and recover controls are disposed so they no
                            // longer appear.
                            linked = !String.IsNullOrWhiteSpace(email);
                            if (linked)
                            {
                                Globals.linkedEmail = email;
                                linkedLabel.text = $"Account linked to: {email}";
                                linkedLabel.color = new Color(20, 255, 20);
                                // remove link and recover buttons
                                btn.dispose();
                                text.dispose();
                                recover.dispose();
                            }
                        }));
                    }
                };
            }
        }

        /// <summary>
        /// A full-screen overlay that collects an email, a password and its confirmation, validates
        /// them locally and sends a LinkEmailPacket. It passes the linked email to callback on
        /// success, or an empty string on cancel.
        /// </summary>
        private class LinkEmailMenu : Node
        {
            /// <summary>
            /// Created in onAdd because it needs the scene, so the menu must be attached before
            /// Link is tapped. It is a child only while a request is pending.
            /// </summary>
            LoadingOverlay loading;

            /// <summary>
            /// All three values start empty, so validate rejects the form until the keyboard has
            /// returned non-blank input. pw2 is used only for the match check.
            /// </summary>
            private string email = "";
            private string pw = "";
            private string pw2 = "";

            public LinkEmailMenu(Vector2 size, Action<string> callback)
            {
                SquareNode back = new SquareNode(size);
                back.color = Color.Black;
                back.touchable = true;
                back.alpha = 0.8f;
                // The dimmed backdrop is touchable and sits at layer -1 beneath the menu's labels
                // and inputs. Positioning it at half the size centers it over the area.
                back.layer = -1;
                back.position = size / 2f;
                addChild(back);

                LabelNode error = new LabelNode();
                error.bold = true;
                error.color = new Color(255, 20, 20);
                error.textSize = size.Y * 0.06f;
                error.hAlign = HorizontalAlignment.Left;
                // Shows either a local validation message or the server's error string.
                error.position = new Vector2(size.Y * 0.1f, size.Y * 0.84f);
                addChild(error);

                LabelNode cancel = new LabelNode();
                cancel.bold = true;
                cancel.text = "Cancel";
                cancel.textSize = size.Y * 0.08f;
                cancel.position = new Vector2(size.X * 0.3f, size.Y * 0.94f);
                cancel.onTouchEnd = (Node n, TouchLocation t, bool c) =>
                {
                    if (c)
                    {
                        // Reporting an empty string tells AccountScene that nothing was linked,
                        // then the menu disposes itself.
                        callback("");
                        dispose();
                    }
                };
                cancel.touchable = true;
                addChild(cancel);

                LabelNode link = new LabelNode();
                link.bold = true;
                link.text = "Link";
                link.textSize = size.Y * 0.08f;
                link.position = new Vector2(size.X * 0.7f, size.Y * 0.94f);
                link.onTouchEnd = (Node n, TouchLocation t, bool c) =>
                {
                    if (c)
                    {
                        // validate returns null when the input passes and otherwise the message to
                        // show, so bad input never leads to a request.
                        string result = validate();
                        if (result == null)
                        {
                            // request
                            addChild(loading);
                            loading.show();

                            // The response handler is registered before the request is sent, so it
                            // is already in place when the reply is dispatched.
                            PacketHandler.AddHandler(PacketType.LINKEMAILRESPONSE, (Packet packet) =>
                            {
                                LinkEmailResponsePacket p = packet as LinkEmailResponsePacket;
                                // On success the menu disposes itself and then hands email back.
                                // On failure the overlay is dismissed and detached, and the
                                // server's Error text is shown.
                                if (p.Success)
                                {
                                    dispose();
                                    callback(email);
                                }
                                else
                                {
                                    loading.dismiss();
                                    loading.removeFromParent();
                                    error.text = p.Error;
                                }
                                return true;
                            });

                            // Key carries the first password. The confirmation is never sent.
                            Client.shared.Send(new LinkEmailPacket
                            {
                                Email = email,
                                Key = pw
                            });
                        }
                        else
                            error.text = result;
                    }
                };
                link.touchable = true;
                addChild(link);

                LabelNode emailText = new LabelNode();
                emailText.bold = true;
                emailText.textSize = size.Y * 0.08f;
                emailText.position = new Vector2(size.Y * 0.1f, size.Y * 0.08f);
                emailText.text = "Email";
                emailText.hAlign = HorizontalAlignment.Left;
                addChild(emailText);
                Button emailInput = null;
                // The input starts with a label of spaces and shows the entered email once one
                // arrives.
                emailInput = new Button("                                                ", size.Y * 0.14f, () =>
                {
                    // Each tap registers a result_keyboard listener first and then posts
                    // show_keyboard with a title and hint, so the listener exists before the
                    // keyboard is requested.
                    Linker.listen("result_keyboard", (object state) =>
                    {
                        if (state != null)
                        {
                            // A non-null state is cast to string. Null or blank results leave both
                            // the stored value and the button text as they were.
                            string newVal = (string)state;
                            if (!String.IsNullOrWhiteSpace(newVal.Trim()))
                            {
                                emailInput.text = newVal;
                                email = newVal;
                            }
                        }
                        return true;
                    });
                    Linker.post("show_keyboard", new KeyboardInfo
                    {
                        title = "Email",
                        message = "Enter an email to link to your account"
                    });
                });
                emailInput.anchorPoint = new Vector2(0, 0);
                emailInput.position = new Vector2(emailText.position.X, emailText.position.Y + size.Y * 0.06f);
                addChild(emailInput);

                LabelNode passwordText = new LabelNode();
                passwordText.bold = true;
                passwordText.textSize = size.Y * 0.08f;
                passwordText.position = new Vector2(size.Y * 0.1f, size.Y * 0.34f);
                passwordText.text = "Password";
                passwordText.hAlign = HorizontalAlignment.Left;
                addChild(passwordText);
                Button keyInput = null;
                keyInput = new Button("                                                ", size.Y * 0.14f, () =>
                {
                    Linker.listen("result_keyboard", (object state) =>
                    {
                        if (state != null)
                        {
                            string newVal = (string)state;
                            if (!String.IsNullOrWhiteSpace(newVal.Trim()))
                            {
                                // The button shows one asterisk per character while the raw text
                                // goes to pw, so "abcdefgh" appears as eight asterisks.
                                string asterisks = "";
                                for (int i = 0; i < newVal.Length; i++)
                                {
                                    asterisks += "*";
                                }
                                keyInput.text = asterisks;
                                pw = newVal;
                            }
                        }
                        return true;
                    });
                    Linker.post("show_keyboard", new KeyboardInfo
                    {
                        title = "Password",
                        message = "Password must contain 8 or more characters"
                    });
                });
                keyInput.anchorPoint = new Vector2(0, 0);
                keyInput.position = new Vector2(passwordText.position.X, passwordText.position.Y + size.Y * 0.06f);
                addChild(keyInput);

                LabelNode password2 = new LabelNode();
                password2.bold = true;
                password2.textSize = size.Y * 0.08f;
                password2.position = new Vector2(size.Y * 0.1f, size.Y * 0.6f);
                password2.text = "Confirm Password";
                password2.hAlign = HorizontalAlignment.Left;
                addChild(password2);
                Button key2Input = null;
                key2Input = new Button("                                                ", size.Y * 0.14f, () =>
                {
                    Linker.listen("result_keyboard", (object state) =>
                    {
                        if (state != null)
                        {
                            string newVal = (string)state;
                            if (!String.IsNullOrWhiteSpace(newVal.Trim()))
                            {
                                // Same masking as the first password, but the value goes to pw2
                                // for the match check.
                                string asterisks = "";
                                for (int i = 0; i < newVal.Length; i++)
                                {
                                    asterisks += "*";
                                }
                                key2Input.text = asterisks;
                                pw2 = newVal;
                            }
                        }
                        return true;
                    });
                    Linker.post("show_keyboard", new KeyboardInfo
                    {
                        title = "Confirm Password",
                        message = "Confirm your password"
                    });
                });
                key2Input.anchorPoint = new Vector2(0, 0);
                key2Input.position = new Vector2(password2.position.X, password2.position.Y + size.Y * 0.06f);
                addChild(key2Input);
            }

            /// <summary>
            /// Checks run in order and the first failure wins. With an empty email and mismatched
            /// passwords, the result is "Email is invalid". A filled pw with an empty pw2 fails as
            /// a mismatch.
            /// </summary>
            private string validate()
            {
                if (String.IsNullOrWhiteSpace(email))
                {
                    return "Email is invalid";
                }
                else if (String.IsNullOrWhiteSpace(pw))
                {
                    return "Password is invalid";
                }
                else if (pw != pw2)
                {
                    return "Passwords do not match";
                }
                return null;
            }

            /// <summary>
            /// The overlay is built from scene here, when the node is attached, rather than in the
            /// constructor, where no scene is passed in.
            /// </summary>
            public override void onAdd()
            {
                loading = new LoadingOverlay(scene);
            }

            /// <summary>
            /// Disposes the menu's own tree first, then the separately created overlay, which is
            /// not a child unless a request is pending.
            /// </summary>
            public override void dispose()
            {
                base.dispose();
                loading.dispose();
            }
        }

        /// <summary>
        /// An overlay that collects an email and password and sends a RecoverEmailPacket. When the
        /// server returns an account, it asks whether to switch to it. It has no callback into
        /// AccountScene.
        /// </summary>
        private class RecoverAccountMenu : Node
        {
            LoadingOverlay loading;

            /// <summary>
            /// Both values start empty, so validate rejects the form until the keyboard returns
            /// non-blank values.
            /// </summary>
            private string email = "";
            private string pw = "";
            public RecoverAccountMenu(Vector2 size)
            {
                SquareNode back = new SquareNode(size);
                back.color = Color.Black;
                back.touchable = true;
                back.alpha = 0.8f;
                back.layer = -1;
                back.position = size / 2f;
                addChild(back);

                LabelNode error = new LabelNode();
                error.bold = true;
                error.color = new Color(255, 20, 20);
                error.textSize = size.Y * 0.06f;
                error.hAlign = HorizontalAlignment.Left;
                error.position = new Vector2(size.Y * 0.1f, size.Y * 0.6f);
                addChild(error);

                LabelNode cancel = new LabelNode();
                cancel.bold = true;
                cancel.text = "Cancel";
                cancel.textSize = size.Y * 0.08f;
                cancel.position = new Vector2(size.X * 0.3f, size.Y * 0.94f);
                cancel.onTouchEnd = (Node n, TouchLocation t, bool c) =>
                {
                    if (c)
                    {
                        // Cancel only disposes; unlike LinkEmailMenu, there is no result to
                        // report.
                        dispose();
                    }
                };
                cancel.touchable = true;
                addChild(cancel);

                LabelNode link = new LabelNode();
                link.bold = true;
                link.text = "Recover";
                link.textSize = size.Y * 0.08f;
                link.position = new Vector2(size.X * 0.7f, size.Y * 0.94f);
                link.onTouchEnd = (Node n, TouchLocation t, bool c) =>
                {
                    if (c)
                    {
                        string result = validate();
                        if (result == null)
                        {
                            // request
                            addChild(loading);
                            loading.show();

                            // Registered before the request is sent. A response whose UUID differs
                            // from the empty string counts as a found account.
                            PacketHandler.AddHandler(PacketType.RECOVEREMAILRESPONSE, (Packet packet) =>
                            {
                                RecoverEmailResponsePacket pkt = packet as RecoverEmailResponsePacket;
                                if (pkt.UUID != "")
                                {
                                    // The dialog's buttons are Ok and No, and index 0 is Ok. Ok
                                    // writes the returned UUID and Auth into Settings, disconnects
                                    // the client and fades to a new LoadingScene sized like the
                                    // current scene. Any other index closes the menu.
                                    MainGame.Message(new MessageInfo
                                    ("Account Found", $"Account \"{pkt.Name}\" found, would you like to switch to it?", (int index) =>
                                    {
                                        if (index == 0)
                                        {
                                            // Settings are written before the disconnect and the
                                            // fade, so the new account values are already set when
                                            // LoadingScene is created.
                                            Menus.Settings.Settings.uuid = pkt.UUID;
                                            Menus.Settings.Settings.auth = pkt.Auth;
                                            Client.shared.disconnect(false);
                                            MainGame.FadeTo(new LoadingScene(MainGame.currentScene.size));
                                        } else
                                        {
                                            dispose();
                                        }
                                    } , "Ok", "No"));
                                } else
                                {
                                    // No account was found, so the overlay is dismissed and
                                    // detached and a fixed message is shown instead of a server
                                    // error.
                                    loading.dismiss();
                                    loading.removeFromParent();
                                    error.text = "Incorrect Email or Password";
                                }
                                return true;
                            });

                            Client.shared.Send(new RecoverEmailPacket
                            {
                                Email = email,
                                Key = pw
                            });
                        }
                        else
                            error.text = result;
                    }
                };
                link.touchable = true;
                addChild(link);

                LabelNode emailText = new LabelNode();
                emailText.bold = true;
                emailText.textSize = size.Y * 0.08f;
                emailText.position = new Vector2(size.Y * 0.1f, size.Y * 0.08f);
                emailText.text = "Email";
                emailText.hAlign = HorizontalAlignment.Left;
                addChild(emailText);
                Button emailInput = null;
                emailInput = new Button("                                                ", size.Y * 0.14f, () =>
                {
                    Linker.listen("result_keyboard", (object state) =>
                    {
                        if (state != null)
                        {
                            string newVal = (string)state;
                            if (!String.IsNullOrWhiteSpace(newVal.Trim()))
                            {
                                emailInput.text = newVal;
                                email = newVal;
                            }
                        }
                        return true;
                    });
                    // The email prompt has secureText off and the password prompt has it on. Both
                    // have empty messages.
                    Linker.post("show_keyboard", new KeyboardInfo
                    {
                        title = "Email",
                        message = "",
                        secureText = false
                    });
                });
                emailInput.anchorPoint = new Vector2(0, 0);
                emailInput.position = new Vector2(emailText.position.X, emailText.position.Y + size.Y * 0.06f);
                addChild(emailInput);

                LabelNode passwordText = new LabelNode();
                passwordText.bold = true;
                passwordText.textSize = size.Y * 0.08f;
                passwordText.position = new Vector2(size.Y * 0.1f, size.Y * 0.34f);
                passwordText.text = "Password";
                passwordText.hAlign = HorizontalAlignment.Left;
                addChild(passwordText);
                Button keyInput = null;
                keyInput = new Button("                                                ", size.Y * 0.14f, () =>
                {
                    Linker.listen("result_keyboard", (object state) =>
                    {
                        if (state != null)
                        {
                            string newVal = (string)state;
                            if (!String.IsNullOrWhiteSpace(newVal.Trim()))
                            {
                                string asterisks = "";
                                for (int i = 0; i < newVal.Length; i++)
                                {
                                    asterisks += "*";
                                }
                                // Masked as one asterisk per character. The raw text is kept in pw
                                // and sent as Key.
                                keyInput.text = asterisks;
                                pw = newVal;
                            }
                        }
                        return true;
                    });
                    Linker.post("show_keyboard", new KeyboardInfo
                    {
                        title = "Password",
                        message = "",
                        secureText = true
                    });
                });
                keyInput.anchorPoint = new Vector2(0, 0);
                keyInput.position = new Vector2(passwordText.position.X, passwordText.position.Y + size.Y * 0.06f);
                addChild(keyInput);
            }

            /// <summary>
            /// Only checks that both fields are non-blank, email first. There is no confirmation
            /// field here.
            /// </summary>
            private string validate()
            {
                if (String.IsNullOrWhiteSpace(email))
                {
                    return "Invalid email";
                }
                if (String.IsNullOrWhiteSpace(pw))
                {
                    return "Invalid password";
                }
                return null;
            }

            public override void onAdd()
            {
                // Built when attached, as in LinkEmailMenu, since scene is needed.
                loading = new LoadingOverlay(scene);
            }

            public override void dispose()
            {
                // The overlay is disposed separately because it is a child only while a request is
                // pending.
                base.dispose();
                loading.dispose();
            }
        }
    }
}
