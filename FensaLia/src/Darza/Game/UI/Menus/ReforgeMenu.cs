/*
 * Shows a two-slot reforge panel for an NPC: an item slot and a scroll slot on separate
 * backgrounds, a Glory cost readout, a title, and Reforge/Cancel buttons. The constructor lays
 * everything out relative to the item background's scaled size, then calls Open, which fades the
 * panel in while sliding it up from -50 to 0. Close plays the reverse motion and then removes the
 * node. The owner must register the two slots through AddSlots and RemoveSlots, which pass them
 * both to a draw layer and to the static Slot registry. LateUpdate rescales the panel to the scene
 * height every frame.
 */
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.UI.Alerts;
using FensaLia.Darza.Game.UI.Menus.RatOptions;
using FensaLia.Darza.Networking;
using WelleMex.WebResponses;
using FensaLia.Data;
using FensaLia.Graphics;
using JalbeVia.Data;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using FensaLia.Nodes.Interfaces;
using JalbeVia.Structures;
using Microsoft.Xna.Framework;
using Enemy = FensaLia.Darza.Game.Objects.Entities.Enemy;
using Item = JalbeVia.Structures.Item;
using TouchLocation = Microsoft.Xna.Framework.Input.Touch.TouchLocation;

namespace FensaLia.Darza.Game.UI.Menus;

public class ReforgeMenu : SpriteNode
{
    public SpriteNode ItemBackground;
    public SpriteNode ScrollBackground;
    public IconInfo CostLabel;
    public LabelNode TitleLabel;
    public Slot[] Slots;
    public Slot ItemSlot;
    public Slot ScrollSlot;
    public Enemy Npc;
    private GameObjectLayer _labelLayer;
    private RatOptionsButton _ratReforge;
    private RatOptionsButton _ratCancel;

    public ReforgeMenu(Enemy npc) : base(TextureManager.LocalSprites.CreateSquareSprite())
    {
        // Starts 50 units down and invisible; OpenEffect animates both values.
        Position.Y = -50;
        Alpha = 0;
        Color = Color.Transparent;
        Npc = npc;
        ItemBackground = MakeBackground();
        AddChild(ItemBackground);

        ScrollBackground = MakeBackground();
        // Puts the scroll background 20 units to the right of the item background.
        ScrollBackground.Position = new Vector3(ItemBackground.ScaledSize.X + 20, 0, 0);
        AddChild(ScrollBackground);
        
        ItemSlot = new Slot(0, 40, SlotType.None, null);
        ItemSlot.Origin = new Vector2(0.5f,0.5f);
        ItemSlot.ParentAnchor = new Vector2(0.5f, 0.5f);
        ItemBackground.AddChild(ItemSlot);

        // The scroll slot gets the sprite for SlotType.Any, while the item slot gets null.
        ScrollSlot = new Slot(1, 40, SlotType.None, TextureManager.GetSlotTypeSprite(SlotType.Any));
        ScrollSlot.Origin = new Vector2(0.5f, 0.5f);
        ScrollSlot.ParentAnchor = new Vector2(0.5f, 0.5f);
        ScrollBackground.AddChild(ScrollSlot);

        // The labels sit on their own layer so they are drawn apart from the sprite children.
        _labelLayer = new GameObjectLayer();
        AddChild(_labelLayer);
        
        CostLabel = new IconInfo("Glory", 25);
        CostLabel.Origin = new Vector2(0, 0.5f);
        // Lines the cost readout up with the left edge of the scroll background.
        CostLabel.Position = new Vector3(ScrollBackground.Position.X, 0, 0);
        _labelLayer.AddChild(CostLabel);

        TitleLabel = new LabelNode();
        TitleLabel.Font = GameFont.Jaunt32;
        TitleLabel.Text = "Reforge";
        TitleLabel.ForceGameObjectDraw = true;
        TitleLabel.ScaleAspectHeight(20f);
        TitleLabel.Position.Y = ItemBackground.ScaledSize.Y;
        _labelLayer.AddChild(TitleLabel);

        // The order here is the order passed to the draw layer and the slot registry.
        Slots = new[] { ItemSlot, ScrollSlot };
        
        _ratReforge = new RatOptionsButton("Reforge", RatOptionColor.Blue);
        // The two buttons sit symmetrically at ±0.55 of a button width around x = 0, one
        // background height below the centre line.
        _ratReforge.Position = new Vector3(-_ratReforge.ScaledSize.X * 0.55f, -ItemBackground.ScaledSize.Y, 0);
        _ratReforge.Origin = new Vector2(0.5f, 1);
        _ratReforge.OnButtonClicked = Reforge;
        _ratReforge.ScaleAspectHeight(20f);
        AddChild(_ratReforge);

        _ratCancel = new RatOptionsButton("Cancel", RatOptionColor.Red);
        _ratCancel.Position = new Vector3(_ratCancel.ScaledSize.X * 0.55f, -ItemBackground.ScaledSize.Y, 0);
        _ratCancel.Origin = new Vector2(0.5f, 1);
        _ratCancel.OnButtonClicked = Cancel;
        _ratCancel.ScaleAspectHeight(20f);
        AddChild(_ratCancel);
        
        Open();
    }

    private void Cancel()
    {
    }

    private void Reforge()
    {
    }

    public void Open()
    {
        OpenEffect();
    }

    public void Close()
    {
        CloseEffect();
    }

    public void OpenEffect()
    {
        // Both actions run at once over 0.4 s: a fade to full alpha and a slide back to y = 0.
        RunAction(NodeAction.FadeIn(0.4f, StepModifier.CosEaseInOut));
        RunAction(NodeAction.MoveYTo(0, StepModifier.CosEaseInOut, 0.4f));
    }

    public void CloseEffect()
    {
        // The fade and the removal are sequenced, so the node leaves its parent only after it is
        // fully transparent; the slide runs alongside over the same 0.2 s.
        RunAction(NodeAction.Sequence(
            NodeAction.FadeOut(0.2f, StepModifier.CosEaseInOut),
            NodeAction.RemoveFromParent()
        ));
        RunAction(NodeAction.MoveYTo(-50, StepModifier.CosEaseInOut, 0.2f));
    }
    
    public void AddSlots(ItemDrawLayer layer)
    {
        // Both registrations are needed; RemoveSlots undoes them with the same two calls.
        layer.AddSlots(Slots);
        Slot.AddSlots(Slots);
    }

    public void RemoveSlots(ItemDrawLayer layer)
    {
        layer.RemoveSlots(Slots);
        Slot.RemoveSlots(Slots);
    }
    
    private SpriteNode MakeBackground()
    {
        GameTexture t = TextureManager.LocalTextures.UI;
        Rectangle r = TextureManager.LocalSprites.Inventory_Slot;
        SpriteNode slot = new SpriteNode(t, r);
        slot.Origin = new Vector2(0, 0.5f);
        slot.ParentAnchor = new Vector2(0, 0.5f);
        // Scaling to a height of 40 matches the 40 passed to each Slot.
        slot.ScaleAspectHeight(40);
        
        return slot;
    }

    public override void LateUpdate(ClientTime time)
    {
        base.LateUpdate(time);

        // The cost text is set again on every late update.
        CostLabel.UpdateText("100,000");
        
        // Scale follows the scene height, so the panel resizes with the window.
        Scale = GameUI.GetUiScale(Scene.Size.Y);
        // Size spans from x = 0 to the right edge of the scroll background, with the height of one
        // background.
        Size = new Vector2(ScrollBackground.Position.X + ScrollBackground.ScaledSize.X, ScrollBackground.ScaledSize.Y);
    }
}
