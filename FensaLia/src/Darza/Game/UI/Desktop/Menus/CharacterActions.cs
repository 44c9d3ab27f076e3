/*
 * Builds a small popup of clickable text rows for another entity and turns a click into a slash
 * command sent to the server as a GmChat packet. The entity constructor picks rows by whether the
 * entity is a Character. For other entities it uses their CanTeleport and CanReforge flags. The
 * name constructor shows a green, untouchable name row plus Teleport. Every touchable row routes
 * its touch-end to ActionPressed, which sends the lowercased row text as the command, updates the
 * local lock or ignore state for the toggle rows, and closes the popup. LateUpdate also closes it
 * once the mouse leaves the panel while ClearWhenNotHover is set.
 */
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.UI.Attainments.TooltipObjects;
using FensaLia.Darza.Game.UI.Desktop.Tooltips;
using FensaLia.Darza.Networking;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using System;
using System.Collections.Generic;

namespace FensaLia.Darza.Game.UI.Desktop.Menus {
  public class CharacterActions : Sprite9SliceNode {
    /// <summary>
    /// Number of rows created so far; each new label goes one row lower and the panel height is
    /// computed from it.
    /// </summary>
    private int _actionCount;
    /// <summary>
    /// Kept so ActionPressed can recognise the toggle rows by reference; null for non-character
    /// entities and for the name constructor.
    /// </summary>
    private readonly LabelNode _locked;
    private readonly LabelNode _muted;
    private readonly Entity _e;
    public bool ClearWhenNotHover = true;
    /// <summary>
    /// Set only by the name constructor; when non-empty, ActionPressed uses it as the command
    /// target instead of data from _e.
    /// </summary>
    readonly string entityName;
    public CharacterActions(Entity e) : base(
                                             TextureManager.LocalTextures.UI,
                                             TextureManager.LocalSprites.Chat_Background,
                                             new Rectangle(16, 16, 5, 5)) {
      _e = e;

      var charEntity = e as Character;
      if (charEntity != null) {
        CreateAction("Teleport");
        CreateAction("Trade");

        // The text names the opposite of the current state, so the lowercased text is the command
        // to send, e.g. a locked character shows Unlock and sends /unlock.
        _locked = CreateAction(charEntity.Locked ? "Unlock" : "Lock");
        _muted = CreateAction(charEntity.Muted ? "Unignore" : "Ignore");

        // Invite appears only when the local player has a guild and rank 2 or higher, and the
        // target has no guild name.
        if (World.Shared.Player != null && !string.IsNullOrWhiteSpace(World.Shared.Player.GuildName) &&
            World.Shared.Player.GuildRank >= 2 && string.IsNullOrWhiteSpace(charEntity.GuildName)) {
          CreateAction("Invite");
        }
      }
      else {
        // Non-character entities get exactly one row, chosen in this order of priority.
        if (e.CanTeleport)
          CreateAction("Teleport");
        else if (e.CanReforge)
          CreateAction("Reforge");
        else
          CreateAction("Trade");
      }

      Scale = new Microsoft.Xna.Framework.Vector3(DesktopUI.UIScale);
    }

    public CharacterActions(string playerName) : base(
                                                       TextureManager.LocalTextures.UI,
                                                       TextureManager.LocalSprites.Chat_Background,
                                                       new Rectangle(16, 16, 5, 5)) {
      this.entityName = playerName;
      var nameColor ="0x00ff00";
      // The name row carries colour markup and is made untouchable, so clicking it never reaches
      // ActionPressed.
      CreateAction($"<c#{nameColor}>{this.entityName}<c/>").Touchable = false;
      CreateAction("Teleport");
      Scale = new Vector3(DesktopUI.UIScale);
    }

    public override void LateUpdate(ClientTime time) {
      base.LateUpdate(time);
      var m = Scene.GetMousePosition();
      // The popup stays open while the mouse is over it, tested in this node's parent coordinates.
      if (Contains(FromSceneParent(new Vector3(m, 0))))
        return;

      if (!ClearWhenNotHover)
        return;

      RemoveFromParent();
    }

    private LabelNode CreateAction(string text) {
      int fontSize = 18;
      int y = fontSize + 2;

      var label = new LabelNode();
      label.ParentAnchor = new Vector2(.5f, 1);
      label.Origin = new Vector2(.5f, 1);
      label.Font = GameFont.Jaunt32;
      label.Bold = true;
      label.ScaleTo(fontSize);
      label.Text = text;
      // Rows stack down from the top edge in 20-unit steps: row 0 at y -14, row 1 at -34, row 2 at
      // -54.
      label.Position = new Vector3(0, -(_actionCount++ * y) - 14, 0);
      label.Touchable = true;
      label.TouchColorShift = true;
      label.Color = Color.White;
      label.OnTouchEnd = ActionPressed;

      AddChild(label);

      // Width keeps the widest label plus 22 of padding; height is 20 per row plus 22, so three
      // rows give 82.
      Size = new Vector2(Math.Max(Size.X, label.ScaledSize.X + 22), y * _actionCount + 22);

      return label;
    }

    private void ActionPressed(Node n, TouchLocation t, bool contains) {
      if (!contains) return;

      var action = (LabelNode)n;

      var charEntity = _e as Character;
      // With no world, or when the target is the local player, the popup just closes and nothing
      // is sent.
      if (World.Shared == null || _e == World.Shared.Player) {
        RemoveFromParent();
        return;
      }

      if (!string.IsNullOrEmpty(this.entityName)) {
        SendCommand(action.Text.ToLower(), this.entityName);
      }
      else {
        // Characters are addressed by name and other entities by their GameId.
        SendCommand(action.Text.ToLower(),
                charEntity != null ? _e.Name : _e.GameId.ToString());
      }

      // After the command is sent, the local Locked flag and LockedPlayers set are flipped to
      // match. With hide_players on, an unlocked character is hidden and a locked one is shown.
      if (n == _locked && charEntity != null) {
        if (charEntity.Locked) {
          Player.LockedPlayers.Remove(charEntity.AccountId);
          charEntity.Locked = false;

          if (Prefs.hide_players)
            charEntity.SetHidden(true);
        }
        else {
          Player.LockedPlayers.Add(charEntity.AccountId);
          charEntity.Locked = true;

          if (Prefs.hide_players)
            charEntity.SetHidden(false);
        }
      }

      // Same pattern for ignore: the Muted flag and MutedPlayers set are flipped to match the
      // command just sent.
      if (n == _muted && charEntity != null) {
        if (charEntity.Muted) {
          Player.MutedPlayers.Remove(charEntity.AccountId);
          charEntity.Muted = false;
        }
        else {
          Player.MutedPlayers.Add(charEntity.AccountId);
          charEntity.Muted = true;
        }
      }

      RemoveFromParent();
    }

    public static void SendCommand(string command, string parameters) {
      // Trim drops the trailing space when parameters is empty, e.g. ("trade", "") gives "/trade".
      var commandText = ("/" + command + " " + parameters).Trim();
      Client.SendPacket(new WelleMex.Packets.Game.Client.GmChat() { Text = commandText });
      World.Shared?.CloseTooltip();
    }
  }
}
