/*
 * Builds a fixed-width informational tooltip that holds a description text. PlatinosStoreObject
 * carries no data; it only selects this tooltip through CreateTooltip. Init first measures an
 * empty 300-wide node, so the window starts 322 wide and _lastElement is set before the first
 * label, then adds two object layers. AddLabel places each label under the last measured element,
 * wraps it to the window width and measures it, so the window grows to fit.
 */
using JalbeVia;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.UI.Attainments.TooltipObjects;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Darza.Game.UI.Desktop.Tooltips {
  public class PlatinosStoreObject {
    public PlatinosStoreObject() {

    }
  }

  public class PlatinosStoreTooltip : DesktopTooltip<PlatinosStoreObject>  {
    private LabelNode _description;
    private GameObjectLayer _gol;
    private GameObjectLayer _golCentered;
    private bool _firstLabel = true;


    private static float ContentSpacing => 4f;
    private static float ContentScale => 18f;
    private static float OffsetX => 5;

    public PlatinosStoreTooltip(PlatinosStoreObject value) : base(value) {
      // Init has to run before AddLabel, which reads _lastElement and the window width.
      Init();

      _description = this.AddLabel("Platino offers keys and packages to support the developers.\n\n" +
                                  "<c#FF1E14>All purchases are non-refundable. Packages can only be bought once, unless stated otherwise.<c/>",

                                   Color.White);
    }


    private void Init() {
      SetWindowColor(UIColors.AccentGray);
      this.ProcessSize(new Nodes.Node() { Size = new Vector2(300, 0) });

      this._gol = new GameObjectLayer();
      this._gol.ParentAnchor = new Vector2(0f, 1f);
      this._gol.Origin = new Vector2(0f, 1f);

      base.AddChild(this._gol);

      this._golCentered = new GameObjectLayer();
      this._golCentered.ParentAnchor = new Vector2(0f, 1f);
      this._golCentered.Position.X = 0;

      base.AddChild(this._golCentered);
    }

    private LabelNode AddLabel(string text, Color color, float scale = 1, float offset = 0) {
      var label = new LabelNode {
        Font = GameFont.Jaunt,
        Bold = true
      };

      label.ScaleTo(ContentScale * scale);
      label.ParentAnchor = new Vector2(0f, 1f);
      label.Origin = new Vector2(0f, 1f);
      label.Color = color;
      // Wraps at the window width minus 33, e.g. 322 - 33 = 289 after Init.
      label.ScaledParagraphWidth = _window.Size.X - 33;
      label.Text = text;

      float x = Size.Y * OffsetX;
      // The new row's top is below the last element, lowered further by offset and by 6 units of
      // spacing (4 × 1.5).
      float y = _lastElement.Position.Y - _lastElement.ScaledSize.Y - offset - ContentSpacing * 1.5f;

      if (this._firstLabel) {
        label.ParentAnchor = new Vector2(0.0f, 1f);
        label.Origin = new Vector2(0.0f, 1f);
        float firstY = y - 0.0f;
        this._firstLabel = false;
        label.Position = new Vector3(x, firstY, 0.0f);
      }
      else
        label.Position = new Vector3(x, y, 0.0f);

      _golCentered.AddChild(label);
      // Measuring the label grows the content and window size and makes the label the _lastElement
      // for the next row.
      this.ProcessSize(label, false);
      return label;
    }

    /// <summary>
    /// PlatinosStoreObject does not override GetHashCode, so this is the default per-instance hash.
    /// </summary>
    protected override int GetHash(PlatinosStoreObject value) {
      return value.GetHashCode();
    }

    public override bool ValueEquals(object other) {
      // Only a PlatinosStoreObject with a matching hash is treated as equal.
      if (!(other is PlatinosStoreObject)) return false;
      return other.GetHashCode() == this._hash;
    }

    public override void LateUpdate(ClientTime time) {
      base.LateUpdate(time);
    }
  }
}
