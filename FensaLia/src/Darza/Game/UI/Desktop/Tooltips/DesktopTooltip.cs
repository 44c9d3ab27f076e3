/*
 * Base window for desktop tooltips. Content nodes go into an inner nine-slice window, and each
 * measured child grows a running content size that sets the window size with 22 units of padding.
 * Each frame LateUpdate copies the window size to the tooltip. When Draggable is set, it moves the
 * tooltip with the pointer, clamped to the scene; otherwise it keeps the tooltip next to the
 * cursor, with the window flipped toward the screen centre. MoveToMouse applies the same cursor
 * placement to a given point, and the static CreateTooltip maps a value's runtime type to a
 * concrete tooltip, returning null for unknown types.
 */
using JalbeVia.Structures;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.UI.Attainments.TooltipObjects;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using System;

namespace FensaLia.Darza.Game.UI.Desktop.Tooltips {
  public abstract partial class DesktopTooltip<T> : Tooltip<T> {
    public Action<Vector3> OnDrag;
    public bool Draggable;
    protected Vector2 ContentSize => _contentSize;

    /// <summary>
    /// Most recently measured child; subclasses place the next row relative to it.
    /// </summary>
    protected Nodes.Node _lastElement;

    /// <summary>
    /// Largest right and lower extent of any measured child, taken from the window's top-left; it
    /// only grows as children are measured.
    /// </summary>
    private Vector2 _contentSize = Vector2.Zero;
    protected readonly Sprite9SliceNode _window;

    /// <summary>
    /// Offset from the pointer to the tooltip position at touch start, so dragging keeps that
    /// offset instead of snapping the tooltip to the pointer.
    /// </summary>
    private Vector3 _touchBeganPosition;
    private bool _touching;

    protected DesktopTooltip(T value) : base(value) {
      _window = new Sprite9SliceNode(
                                     TextureManager.LocalTextures.UI,
                                     TextureManager.LocalSprites.Desktop_Tooltip,
                                     TextureManager.LocalSprites.Desktop_Tooltip_Insets) {
        SampleState = SampleStates.Point,
        Mask = true
      };

      ParentAnchor = new Vector2(0, 0);
      // base.AddChild is needed because AddChild is overridden to route children into _window.
      base.AddChild(_window);
    }

    protected void SetWindowColor(Color color) {
      Color = color;
      _window.Color = color;
    }

    public void HideWindow(bool hidden) {
      _window.DisableDraw = hidden;
    }

    public Vector2 GetWindowSize() {
      return _window.Size;
    }

    public Vector2 GetWindowScaledSize() {
      return _window.ScaledSize;
    }

    public override void TouchBegan(TouchLocation touch) {
      base.TouchBegan(touch);

      if (!Draggable)
        return;

      _touching = true;
      var touchPosition = FromSceneParent(touch.Position.Vector3());
      _touchBeganPosition = Position - touchPosition;
    }

    public override void TouchEnded(TouchLocation touch, bool contains) {
      base.TouchEnded(touch, contains);

      if (!Draggable)
        return;

      // Reports the final position once when a drag ends, then clears the drag state.
      OnDrag?.Invoke(Position);
      _touching = false;
      _touchBeganPosition = Vector3.Zero;
    }

    public override void LateUpdate(ClientTime time) {
      base.LateUpdate(time);

      Size = _window.Size;

      if (Draggable) {
        if (_touching) {
          var mpos = Scene.GetMousePosition();
          Position = _touchBeganPosition + FromSceneParent(mpos.Vector3());

          // Clamps the right edge: with ParentAnchor 0 and Origin 0, a 200-wide tooltip at x 700
          // in an 800-wide scene is pulled back to x 600. The else branch does the same for the
          // left edge.
          if (Position.X + ScaledSize.X * (1f - Origin.X) > Scene.Size.X * (1f - ParentAnchor.X))
            Position.X = Scene.Size.X * (1f - ParentAnchor.X) - ScaledSize.X * (1f - Origin.X);
          else if (Position.X - ScaledSize.X * Origin.X < -Scene.Size.X * ParentAnchor.X)
            Position.X = -Scene.Size.X * ParentAnchor.X + ScaledSize.X * Origin.X;

          // Same clamp on Y against the two vertical edges of the scene.
          if (Position.Y + ScaledSize.Y * (1f - Origin.Y) > Scene.Size.Y * (1f - ParentAnchor.Y))
            Position.Y = Scene.Size.Y * (1f - ParentAnchor.Y) - ScaledSize.Y * (1f - Origin.Y);
          else if (Position.Y - ScaledSize.Y * Origin.Y < -Scene.Size.Y * ParentAnchor.Y)
            Position.Y = -Scene.Size.Y * ParentAnchor.Y + ScaledSize.Y * Origin.Y;

          OnDrag?.Invoke(Position);
        }
      }
      else {
        if (IgnoreMouse)
          return;

        var screen = Scene.GetMousePosition();
        // The mouse position relative to the scene centre selects the quadrant.
        var mouse = screen - Scene.Size / 2;
        var off = new Vector2();

        // On each axis the window is anchored at its far edge when the mouse is on the positive
        // side of centre, so the window extends back toward the centre.
        _window.Origin = new Vector2(
          mouse.X >= 0 ? 1 : 0,
          mouse.Y >= 0 ? 1 : 0);

        // A 16-unit nudge on X when the cursor is left of centre, and on Y when it is on the
        // positive Y side.
        if (mouse.X <= 0) off.X = 16;

        if (mouse.Y > 0) off.Y = -16;

        Position = new Vector3(screen + off, 0f);
      }
    }

    public override void MoveToMouse(Nodes.Scene scene, Vector2 position) {
      var screen = position;
      var mouse = screen - scene.Size / 2;
      var off = new Vector2();

      _window.Origin = new Vector2(
        mouse.X >= 0 ? 1 : 0,
        mouse.Y >= 0 ? 1 : 0);

      if (mouse.X <= 0) off.X = 16;

      if (mouse.Y > 0) off.Y = -16;

      Position = new Vector3(screen + off, 0f);
    }

    public override void Open() {
      // Each current window child is shifted by 11 on both axes for the inset border; calling Open
      // again shifts them again.
      foreach (var child in _window.GetChildren())
        child.Position += new Vector3(11, -11, 0);
    }

    public override void Close(Action callback) {
      // Closes at once with no animation, so callback must be non-null.
      callback.Invoke();
    }

    public override void AddChild(Nodes.Node child) {
      // Content goes into the window rather than onto the tooltip itself, and the window size is
      // then grown from it.
      _window.AddChild(child);
      UpdateSize(child);
    }

    public void UpdateSize(Nodes.Node child) {
      var size = child.ScaledSize;
      var xAmount = child.Position.X + size.X;
      // Y positions run negative downward, so a child at y -40 that is 20 tall reaches 60. The
      // window becomes the larger content extent plus 22 on both axes.
      var yAmount = -child.Position.Y + size.Y;
      _contentSize = new Vector2(Math.Max(_contentSize.X, xAmount), Math.Max(_contentSize.Y, yAmount));
      _window.Size = _contentSize + new Vector2(22);
      _lastElement = child;
      Scale = new Vector3(DesktopUI.UIScale);
    }

    protected void ProcessSize(Nodes.Node child, bool noSize = false) {
      var size = child.ScaledSize;
      var xAmount = child.Position.X + size.X;
      var yAmount = -child.Position.Y + size.Y;
      _contentSize = new Vector2(Math.Max(_contentSize.X, xAmount), Math.Max(_contentSize.Y, yAmount));

      // noSize leaves out the 22 of vertical padding but keeps the horizontal padding.
      if (noSize)
        _window.Size = _contentSize + new Vector2(22, 0);
      else
        _window.Size = _contentSize + new Vector2(22);
      _lastElement = child;
    }

    protected void RemoveSize(Nodes.Node child) {
    }

    protected void ProcessSizeNoNewLine(Nodes.Node child) {
      var size = child.ScaledSize;
      var xAmount = child.Position.X + size.X;
      // The child's height is left out, so the content height only reaches the child's top edge.
      var yAmount = -child.Position.Y;
      _contentSize = new Vector2(Math.Max(_contentSize.X, xAmount), Math.Max(_contentSize.Y, yAmount));
      _window.Size = _contentSize + new Vector2(22);
      _lastElement = child;
    }

    public override void SceneResized(int width, int height) {
      Scale = new Vector3(DesktopUI.UIScale);
    }
    public static Tooltip CreateTooltip(Vector2 screenSize, object value) {
      // Checks run in a fixed order with IsAssignableFrom, so a value whose type derives from a
      // listed type matches the first entry it fits. A null value throws on GetType.
      var type = value.GetType();

      if (_charType.IsAssignableFrom(type))
        return new DesktopCharacterTooltip((Character)value, true, true);

      if (_itemType.IsAssignableFrom(type))
        return new DesktopItemTooltip((Item)value, true);

      if (_scoreType.IsAssignableFrom(type))
        return new DesktopScoreTooltip((ScoreInfo)value);

      if (_shieldRankType.IsAssignableFrom(type))
        return new DesktopShieldRankTooltip((ShieldRankInfo)value);

      if (_ixvatecTestType.IsAssignableFrom(type))
        return new DesktopIxvatecTestTooltip((IxvatecTestObject)value);

      if (_titlesInfoType.IsAssignableFrom(type))
        return new DesktopTitlesTooltip((DesktopTitlesObject)value);

      if(_platinoInfoType.IsAssignableFrom(type))
        return new PlatinosStoreTooltip((PlatinosStoreObject)value);

      if (_essenceMenuType.IsAssignableFrom(type))
        return new DesktopEssencesMenuTooltip((DesktopEssencesMenuObject)value);

      if (_essenceCollectType.IsAssignableFrom(type))
        return new DesktopEssencesCollectPageTooltip((DesktopEssencesCollectPageObject)value);

      if (_essenceExchangeType.IsAssignableFrom(type))
        return new DesktopEssencesExchangePageTooltip((DesktopEssencesExchangePageObject)value);

      if (_emotesPageType.IsAssignableFrom(type))
        return new DesktopEmotesPageTooltip((DesktopEmotesPageObject)value);

      if (_dailyGoldType.IsAssignableFrom(type))
        return new AttainmentsDailyGoldTooltip((AttainmentsDailyGoldObject)value);

      if (_attainmentsMainMenu.IsAssignableFrom(type))
        return new AttainmentsMainMenuTooltip((AttainmentsMainMenuObject)value);

      if (_attainmentsChroniclePage.IsAssignableFrom(type))
        return new AttainmentsChroniclePageTooltip((AttainmentsChroniclePageObject)value);

      if (_attainmentsLeaderboardPage.IsAssignableFrom(type))
        return new AttainmentsLeaderboardPageTooltip((AttainmentsLeaderboardPageObject)value);

      if (_attainmentsShopPage.IsAssignableFrom(type))
        return new AttainmentsShopPageTooltip((AttainmentsShopPageObject)value);

      if (_attainmentsTitlesPage.IsAssignableFrom(type))
        return new AttainmentsTitlesPageTooltip((AttainmentsTitlesPageObject)value);

      if (_guildMemberInfo.IsAssignableFrom(type))
        return new DesktopGuildMemberInfoTooltip((WelleMex.Structures.Guilds.GuildMemberInfo)value);

      // General string type
      if (_stringType.IsAssignableFrom(type))
        return new DesktopGenericTooltip((string)value);


      // Default case
      return null;
    }
  }
}
