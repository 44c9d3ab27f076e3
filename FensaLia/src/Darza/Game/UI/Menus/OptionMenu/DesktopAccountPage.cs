/*
 * Builds the account page of the options menu. With no stored access token it shows a single
 * notice and stops. Otherwise it stacks four rows: the player name, the email (hidden until the
 * Show switch is tapped), Log Out and Delete Account. Each action button behaves differently
 * depending on the current scene. In MainMenuScene it forces a logout there and closes the options
 * menu; elsewhere it replaces the scene with a new MainMenuScene. Every confirmed path clears
 * Prefs.access_token and flushes GameSettings, and account deletion also requires typing DELETE
 * before a request is sent.
 */
using FensaLia.Data;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.UI.Alerts;
using FensaLia.Darza.Game.UI.Menus.OptionMenu.Components;
using FensaLia.Darza.Networking;
using FensaLia.Darza.Scenes;
using FensaLia.Graphics;
using FensaLia.Nodes;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Darza.Game.UI.Menus.OptionMenu
{
    public class DesktopAccountPage : OptionPage
    {
        /// <summary>
        /// These row fields stay null when the constructor returns early because no one is logged
        /// in.
        /// </summary>
        private LabelNode _loggedInAs = null;

        private LabelNode _email = null;
        /// <summary>
        /// Tapping this switch replaces the hidden email text with Player.MyEmail.
        /// </summary>
        private Components.SwitchOption.Switch _showEmail = null;

        private LabelNode _logout = null;
        /// <summary>
        /// Both buttons open a confirmation alert; nothing changes until the first choice is
        /// picked.
        /// </summary>
        private ClickableOption.ClickableBackground _logoutButton = null;
        
        private LabelNode _deleteAccount = null;
        private ClickableOption.ClickableBackground _deleteAccountButton = null;
        
        public override string Title => "Account";

        public DesktopAccountPage(Vector2 size) : base(size)
        {
            // An empty token counts as logged out, and both the logout and delete paths set the
            // token to "", so reopening the page afterwards reaches this branch.
            if (string.IsNullOrEmpty(Prefs.access_token))
            {
                var notLoggedIn = AddLabel("Not logged into an account.");
                notLoggedIn.ParentAnchor = new Vector2(0.1f, 1);
                notLoggedIn.Origin = new Vector2(0, 1);
                notLoggedIn.Position.X = 0;
                // Skip runs only when DarzaWindow.Desktop is set, so other platforms stack these
                // rows without it.
                if (DarzaWindow.Desktop)
                    Skip(6);
                
                return;
            }
            
            _loggedInAs = AddLabel($"Logged in as: <c#e8e881>{Player.MyName}<c/>");
            _loggedInAs.ParentAnchor = new Vector2(0.1f, 1);
            _loggedInAs.Origin = new Vector2(0, 1);
            _loggedInAs.Position.X = 0;
            if (DarzaWindow.Desktop)
                Skip(6);

            _email = AddLabel("Email: <c#e8e881>Hidden<c/>");
            _email.ParentAnchor = new Vector2(0.1f, 1);
            _email.Origin = new Vector2(0, 1);
            _email.Position.X = 0;
            
            // The page size is read once and reused as the switch and button height and as the X
            // position of all three right-hand controls.
            var lsize = GetSize();
            _showEmail = new(lsize.Y, "Show");
			_showEmail.ParentAnchor = new(0.162f, 1.0f);
			_showEmail.Origin = new(1f, 1f);
			_showEmail.Position.X = lsize.X;
			// The control is placed relative to its label's Y, shifted by seven times the label's
			// vertical scale; with a scale of 2 it sits 14 units from the label's Y.
			_showEmail.Position.Y = _email.Position.Y + (_email.Scale.Y * 7);
			_showEmail.OnTouchEnd = (n, t, c) =>
			{
				// The handler does nothing unless its third argument is true.
				if (!c)
					return;

				_email.Text = $"Email: <c#e8e881>{Player.MyEmail}<c/>";
			};
			AddChild(_showEmail);

			if (DarzaWindow.Desktop)
                Skip(6);
            
            _logout = AddLabel("Log Out of Account");
            _logout.ParentAnchor = new Vector2(0.1f, 1);
            _logout.Origin = new Vector2(0, 1);
            _logout.Position.X = 0;
            
            _logoutButton = new("Log Out", lsize.Y);
			_logoutButton.ParentAnchor = new(0.162f, 1.0f);
			_logoutButton.Origin = new(1f, 1f);
			_logoutButton.Position.X = lsize.X;
			_logoutButton.Position.Y = _logout.Position.Y + (_logout.Scale.Y * 7);
			_logoutButton.OnTouchEnd = (n, t, c) =>
			{
				// Inside the main menu, the existing scene is told to log out instead of a new
				// scene being built.
				if (Scene is MainMenuScene mainMenu)
				{
					Alert.Present(
						scene: Scene,
						title: "Log Out Confirmation",
						text: "Are you sure you want to log out of your account?",
						onDismiss: i =>
						{
							// i is the index of the chosen entry in choices, so only 0 ("Yes")
							// proceeds.
							if (i != 0)
								return;

							mainMenu.ForceLogout();
							OptionsMenu.Instance?.RemoveFromParent();
							// The token is cleared only after ForceLogout and menu removal, then
							// GameSettings.Flush persists the empty value.
							Prefs.access_token = "";
							GameSettings.Flush();
						}, choices: new[] { "Yes", "No" }
					);

					return;
				}

				Alert.Present(
					scene: Scene,
					title: "Log Out Confirmation",
					text: "Are you sure you want to log out of your account?\nYou will be sent to the Main Menu after logging out.",
					onDismiss: i =>
					{
						if (i != 0)
							return;

						Prefs.access_token = "";
						GameSettings.Flush();
						// The new scene is created only after the cleared token has been flushed.
						DarzaWindow.SetScene(new MainMenuScene());
					},
					choices: new[] { "Yes", "No" }
				);
			};
			AddChild(_logoutButton);
			
			if (DarzaWindow.Desktop)
                Skip(6);
            
            _deleteAccount = AddLabel("<c#CC4444>Delete Account<c/>");
            _deleteAccount.ParentAnchor = new Vector2(0.1f, 1);
            _deleteAccount.Origin = new Vector2(0, 1);
            _deleteAccount.Position.X = 0;
            
            _deleteAccountButton = new("<c#CC4444>Delete<c/>", lsize.Y);
			_deleteAccountButton.ParentAnchor = new(0.162f, 1.0f);
			_deleteAccountButton.Origin = new(1f, 1f);
			_deleteAccountButton.Position.X = lsize.X;
			_deleteAccountButton.Position.Y = _deleteAccount.Position.Y + (_deleteAccount.Scale.Y * 7);
			_deleteAccountButton.OnTouchEnd = (n, t, c) =>
			{
				if (Scene is MainMenuScene mainMenu)
				{
					// The typed-confirm alert requires the prompt text "DELETE"; choice 0 is
					// "Delete".
					Alert.PresentWithTypeConfirm(
						scene: Scene,
						title: "Delete Account Confirmation",
						text: "<c#CC4444>DELETING YOUR ACCOUNT IS PERMANENT AND NOT RECOVERABLE.<c/>\n\nPlease type <c#CC4444>'DELETE'<c/> in the below box to queue your account for deletion.",
						promptType: "DELETE",
						onDismiss: i =>
						{
							if (i != 0)
								return;
							
							// The current token is passed as an argument before it is blanked
							// below, so the request carries the live value.
							SendDeleteAccountRequest(Prefs.access_token);
							// The deletion notice is presented on Scene before the logout steps
							// run.
							PresentAccountDeletion();

							mainMenu.ForceLogout();
							OptionsMenu.Instance?.RemoveFromParent();
							Prefs.access_token = "";
							GameSettings.Flush();
						}, choices: new[] { "Delete", "Cancel" }
					);

					return;
				}

				Alert.PresentWithTypeConfirm(
					scene: Scene,
					title: "Delete Account Confirmation",
					text: "<c#CC4444>DELETING YOUR ACCOUNT IS PERMANENT AND NOT RECOVERABLE.<c/>\n\nPlease type <c#CC4444>'DELETE'<c/> in the below box to queue your account for deletion.",
					promptType: "DELETE",
					onDismiss: i =>
					{
						if (i != 0)
							return;
						
						SendDeleteAccountRequest(Prefs.access_token);
						PresentAccountDeletion();
						
						Prefs.access_token = "";
						GameSettings.Flush();
						DarzaWindow.SetScene(new MainMenuScene());
					},
					choices: new[] { "Delete", "Cancel" }
				);
			};
			AddChild(_deleteAccountButton);
        }

        /// <summary>
        /// Shows a single-button notice on the page's current scene telling the user the account is
        /// queued for deletion.
        /// </summary>
        private void PresentAccountDeletion()
        {
	        Alert.PresentOkay(
			scene: Scene,
			title: "Account Deletion",
			text: "Your account has been queued for deletion. You will receive an email in 1-2 business days with confirmation of account deletion.\n\nYou have been logged out of this account and will be unable to log back in."
		    );
        }

        /// <summary>
        /// Callers cannot await this: control returns to them at the first pending await, so the
        /// notice and logout continue while the request is still in flight.
        /// </summary>
        private async void SendDeleteAccountRequest(string accessToken)
        {
	        await Api.DeleteAsync(accessToken);
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);
        }
    }
}
