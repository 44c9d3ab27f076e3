/*
 * Shows a tooltip-styled panel holding a list of characters and animates it in and out. Show and
 * Hide run scale and fade actions, and the Opened and Closing flags stop repeated calls from
 * restarting an animation that is already running. Hide sets Hidden only when its scale-down
 * finishes. While the panel is visible, LateUpdate asks the world for a sorted character list
 * every 0.2 seconds and passes the cached list to the list view on the frames in between. Panel
 * and layer size follow the list size plus 26 units of padding.
 */
using JalbeVia.Structures;
using FensaLia.Darza.Game.Objects;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI.Desktop.Menus {
  public class CharactersWidget : Sprite9SliceNode {
    private readonly DesktopCharactersList _charList;
    private readonly BasicObjectLayer _bol = new BasicObjectLayer();
    public bool Closing;
    public bool Opened;
    /// <summary>
    /// Seconds left until the next world query; it starts at zero, so the first visible frame
    /// queries at once.
    /// </summary>
    private float _updateTimer;

    private static float Timer => .2f;

    private global::FensaLia.Darza.Game.Objects.Entities.Entity[] _currentChars;
    private Vector2 _prevSize;
    public CharactersWidget(float height) : base(
                                                 TextureManager.LocalTextures.UI,
                                                 TextureManager.LocalSprites.Desktop_Tooltip,
                                                 TextureManager.LocalSprites.Desktop_Tooltip_Insets) {
      Color = UIColors.AccentGray;
      SampleState = SampleStates.Point;

      _bol = new BasicObjectLayer();
      AddChild(_bol);

      _charList = new DesktopCharactersList(height, 8, true) {
        ParentAnchor = new Vector2(0f, 0f),
        Origin = new Vector2(0f, 0f),
        Position = new Vector3(16f, 11f, 0f),
      };

      _bol.AddChild(_charList);
      Size = _charList.Size + new Vector2(26, 26);
      _bol.Size = Size;
    }

    public void Show() {
      if (Opened)
        return;

      Opened = true;
      // Starting from zero scale, the panel grows to 1.3 and settles back to 1 over 0.3 seconds
      // while it fades in.
      Scale = Vector3.Zero;
      Hidden = false;

      RemoveAllActions();
      RunAction(NodeAction.Sequence(
                  NodeAction.ScaleTo(1.3f, StepModifier.Slow, .15f),
                  NodeAction.ScaleTo(1, StepModifier.Fast, .15f)));
      RunAction(NodeAction.FadeIn(.15f, StepModifier.Slow, 1));
    }

    public void Hide() {
      // Returns only when a close is already running. Calling Hide on a panel that was never shown
      // still runs the animation.
      if (Closing && !Opened)
        return;

      Opened = false;
      Closing = true;

      RemoveAllActions();
      RunAction(NodeAction.Sequence(
                  NodeAction.ScaleTo(.3f, StepModifier.Fast, .15f),
                  NodeAction.RunAction(() => {
                    Hidden = true;
                    Closing = false;
                  })));
      RunAction(NodeAction.FadeOut(.15f, StepModifier.Fast, 1));
    }

    public override void Draw(GameRenderer renderer, float alpha) {
      float a = alpha * Alpha;
      // The multiplied alpha is passed down so a parent fade also dims the nine-slice and every
      // child.
      if (Hidden)
        return;

      Draw9Slice(renderer, a);
      DrawChildren(renderer, a);
    }
    public override void LateUpdate(ClientTime time) {
      if (Hidden)
        return;

      base.LateUpdate(time);
      if (World.Shared == null)
        return;

      // Between refreshes the previously fetched array is applied again each frame without
      // querying the world.
      if (_updateTimer > 0) {
        _updateTimer -= time.ElapsedSec;
        _charList.UpdateCharacters(_currentChars);
        return;
      }

      _updateTimer = Timer;
      // The query is capped at the list's MaxCharacterCount, and panel size is recomputed only
      // after a fresh list.
      _currentChars = World.Shared.GetSortedCharacters(_charList.MaxCharacterCount);
      _charList.UpdateCharacters(_currentChars);
      Size = _charList.Size + new Vector2(26f, 26f);
      _bol.Size = Size;
    }
  }
}
