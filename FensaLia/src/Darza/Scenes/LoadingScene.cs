/*
 * Shows a timed logo animation while, off mobile, a chain of async checks runs: server online,
 * then version, then asset update. Every branch of that chain ends by setting _versionChecked, and
 * any failure also sets offline mode. On mobile the checks are skipped and _versionChecked is set
 * at once. UpdateScene waits for both the animation and the check, then either shows a closing
 * alert or loads the game data and textures and switches to the main menu. _loading latches so
 * that only one outcome ever happens.
 */
using JalbeVia.Structures;
using JalbeVia.Tools;
using WelleMex.Packets;
using FensaLia.Data;
using FensaLia.Darza.Networking;
using FensaLia.Darza.Game.UI;
using FensaLia.Darza.Game.UI.Alerts;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using System;

namespace FensaLia.Darza.Scenes
{
	public class LoadingScene : Scene
	{
		private ElnoDorLogo _logo;

		private bool _assetsLoaded;

		private bool _animationDone;

		private string _version;

		private bool _skipped;

		private bool _skip = false;

		private bool _loading = false;

		private bool _versionChecked = false;

		public override void Begin(DarzaWindow window)
		{
			base.Begin(window);
			_logo = new ElnoDorLogo();
			_logo.SampleState = SampleStates.Point;
			_logo.ScaleAspectHeight(Size.Y * 0.2f);
			_logo.Origin = new Vector2(0.5f);
			_logo.ParentAnchor = new Vector2(0.5f);
			_logo.Alpha = 0f;
			UI.AddChild(_logo);
			// The timeline runs 0.5 s wait, 0.25 s fade-in, 1 s hold, 0.25 s fade-out and 0.5 s
			// wait, which is 2.5 s before _animationDone is set.
			_logo.RunAction(NodeAction.Sequence(NodeAction.Wait(0.5f), NodeAction.FadeIn(0.25f), NodeAction.Wait(1f), NodeAction.FadeOut(0.25f), NodeAction.Wait(0.5f), NodeAction.RunAction(delegate
			{
				_animationDone = true;
			})));
			// Making the scene touchable lets TouchBegan set _skip.
			Touchable = true;
			if (DarzaWindow.Platform != GamePlatform.Mobile)
			{
				CheckServersOnline();
				return;
			}
			_versionChecked = true;
		}

		public override void TouchBegan(TouchLocation touch)
		{
			base.TouchBegan(touch);
			_skip = true;
		}

		/// <summary>
		/// This is async void, so results come back only through the flags and Api.OfflineMode,
		/// which UpdateScene polls.
		/// </summary>
		private async void CheckServersOnline()
		{
			if (await Api.IsServerOnlineAsync())
			{
				CheckVersion();
				return;
			}
			_versionChecked = true;
			Api.OfflineMode = true;
		}

		private async void CheckVersion()
		{
			await Api.CheckVersionAsync(delegate(bool success)
			{
				if (success)
				{
					UpdateAssets();
				}
				else
				{
					Api.OfflineMode = true;
					_versionChecked = true;
				}
			});
		}

		private async void UpdateAssets()
		{
			await Api.UpdateAssetsAsync(delegate(string version)
			{
				// The version is stored even when empty; an empty version only switches on offline
				// mode, and loading still proceeds.
				DarzaWindow.Version = version;
				if (string.IsNullOrEmpty(version))
				{
					Api.OfflineMode = true;
				}
				_versionChecked = true;
				Logger.Log(this, "Assets Loaded");
			});
		}

		public override void UpdateScene(ClientTime time)
		{
			base.UpdateScene(time);
			// Once an outcome has been chosen, later frames do nothing, so the alert or scene
			// switch cannot repeat.
			if (_loading)
			{
				return;
			}
			// A skip comes from a touch or the Space key and stays set once requested.
			_skip |= GetKeyDown(Keys.Space);
			if (!_skipped && _skip)
			{
				_logo.RemoveAllActions();
				_skipped = true;
				// A skip replaces the remaining timeline with a short fade-out from the current
				// alpha, and _skipped keeps this from running again.
				_logo.RunAction(NodeAction.Sequence(NodeAction.FadeOut(0.25f, StepModifier.SineOut, 1f, _logo.Alpha), NodeAction.RunAction(delegate
				{
					_animationDone = true;
				})));
			}
			if (!_animationDone || !_versionChecked)
			{
				return;
			}
			bool outUpdateAssets;
			float num = FileVersions.LoadAssetsVersion(out outUpdateAssets);
			// A result of -1 means the asset version could not be loaded, and this is fatal on
			// every platform.
			if (num == -1f)
			{
				Api.OfflineMode = true;
				Alert.PresentCloseGame(this, "Unable to load assets from server", "Please check if your internet connection is working and restart the game.");
				_loading = true;
			}
			else if (DarzaWindow.IsMobile && Api.OfflineMode)
			{
				Alert.PresentCloseGame(this, "Unable to connect to server", "Please check if your internet connection is working and restart the game.");
				_loading = true;
			}
			else
			{
				DataManager.LoadGameData();
				TextureManager.LoadGameTextures(DarzaWindow.Graphics.GraphicsDevice);
				DarzaWindow.SetScene(new MainMenuScene());
				_loading = true;
			}
		}

		private string GetUpdateText()
		{
			return DarzaWindow.Platform switch
			{
				GamePlatform.Mobile => "To play online, update the app in the App Store", 
				GamePlatform.Android => "To play online, update the app in the Play Store", 
				_ => "Install the latest update on Steam to play online", 
			};
		}
	}
}
