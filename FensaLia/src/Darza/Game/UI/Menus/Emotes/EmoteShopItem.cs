/*
 * Shows emotes as tappable shop tiles and as numbered equip slots. EmoteShopItem shows an emote's
 * static sprite, plays its animation and fades its tint while hovered, and shows a price tag until
 * it is owned. Tapping an unowned priced tile asks for confirmation and sends a buy packet, and a
 * successful ack makes it owned. Tapping an owned tile passes its type to OnMouseClick. EmoteSlot
 * saves its emote type in Prefs under its 1-based slot number, with -1 meaning empty, and reports
 * taps through OnEmoteSelected as a 0-based index, or -1 when a tap clears the slot.
 */
using JalbeVia.Data;
using JalbeVia.Data.Items;
using JalbeVia.Tools;
using JalbeVia.Structures;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.UI.IxvatecPages.Titles;
using FensaLia.Darza.Networking;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using FensaLia.Darza.Game.UI.Alerts;
using System;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Scenes;
using WelleMex.Packets.Game;
using WelleMex.Packets.Game.Client;
using WelleMex.Packets.Game.GameServer;
using JalbeVia.Networking;

namespace FensaLia.Darza.Game.UI.Menus.Emotes;

public class EmoteShopItem : ItemObject
{
    /// <summary>
    /// Key into GameData.Shared.Emotes, also sent as ItemType in the buy packet and passed to
    /// OnMouseClick.
    /// </summary>
    public short Type;
    /// <summary>
    /// Built from the emote's first texture in the Attack state, but only advanced while hovered,
    /// so the tile looks static otherwise.
    /// </summary>
    private readonly Animation ?_animation;
    private bool _mouseHovered;
    /// <summary>
    /// Hover blend in [0, 1]: rises while hovered and falls otherwise, feeding SetColor; owned
    /// tiles pin it at 1.
    /// </summary>
    private float _colorStep = 0;
    /// <summary>
    /// Exists only while the emote has a nonzero price and is not owned; a successful purchase sets
    /// it back to null.
    /// </summary>
    public PriceNode? Price;
    public bool Owned = false;

    /// <summary>
    /// Read in MouseEntered and LateUpdate, so it must be assigned before the tile gets hover or
    /// update calls.
    /// </summary>
    public EmotesMenu? Menu;

    public Action<short> ?OnMouseClick;

    public EmoteShopItem(
      short type,
      bool owned,
      GameObjectLayer textGol,
      GameObjectLayer gol
    )
    {
        Type = type;
        Owned = owned;
        _textGol = textGol;
        _gol = gol;

        // The tile starts on the static sprite for the item's Id; the animation frames replace it
        // only while hovered.
        ItemData item = GameData.Shared.Emotes[type];
        SetSprite(TextureManager.GetSprite(item.Id));

        _animation = new Animation(item.File, item.Textures[0], item);
        _animation.SetState(AnimationState.Attack);
        // Each new frame copies its texture and coords onto this tile through SetItemSprite.
        _animation.FrameIncremented = SetItemSprite;

        Touchable = true;
        _item = new JalbeVia.Structures.Item(type);

        // Only emotes that cost something and are not owned get a price tag; a zero-price unowned
        // emote gets none, so tapping it does nothing.
        if (item.Price != 0 && !owned)
        {
            Price = new PriceNode(Size.Y * 0.33f, item.Currency, item.Price, textGol, gol);
            Price.Origin = new Vector2(0.5f, 1);
            Price.ParentAnchor = new Vector2(0.5f, 0);
            Price.Position = new Vector3(0, 0, 0);
            AddChild(Price);
        }
    }

    /// <summary>
    /// Item handed to the World tooltip calls, so opening and closing refer to the same object.
    /// </summary>
    private JalbeVia.Structures.Item? _item;

    private void SetItemSprite(int id, Sprite sprite)
    {
        var texture = sprite.Texture;
        var coords = sprite.Coords;

        Texture = texture;
        Coords = coords;
    }

    public override void MouseEntered()
    {
        base.MouseEntered();
        _mouseHovered = true;
        // Tooltips are suppressed while the menu is waiting for an emote to drop into a slot.
        if (!Menu.SelectingEmote)
        {
            ShowToolTip();
        }
    }

    public override void MouseExited()
    {
        base.MouseExited();
        _mouseHovered = false;

        var itemData = GameData.Shared.Emotes[Type];
        // Rewinds the animation and puts back the static sprite, so the next hover starts from the
        // first frame.
        _animation.Reset();
        SetSprite(TextureManager.GetSprite(itemData.Id));

        CloseTooltip();
    }

    public override void LateUpdate(ClientTime time)
    {
        base.LateUpdate(time);
        // Also closes a tooltip that opened before a slot was selected.
        if (Menu.SelectingEmote)
        {
            CloseTooltip();
        }

        if (_mouseHovered)
        {
            _animation?.Update(time.ElapsedSec);
            // At 6 per second the blend takes about 1/6 s to go from 0 to 1, e.g. 0.1 s elapsed
            // adds 0.6.
            _colorStep += time.ElapsedSec * 6f;
        }
        else
        {
            _colorStep -= time.ElapsedSec * 6f;
        }

        _colorStep = 
            _colorStep.Clamp(
                0f,
                1f
            );

        SetColor();

        var y = Size.Y;
        var x = Size.X;

        if (Price != null)
        {
            y += Price.Size.Y;
            x = Math.Max(x, Price.Size.X);
            // Keeps the price tag fading with the tile, since it is drawn through its own layers.
            Price.Alpha = Alpha;
        }
    }

    public void SetOwned(bool owned)
    {
        Owned = owned;
        SetColor();
    }

    private void SetColor()
    {
        // Owned tiles always end at full step and so are drawn plain white.
        if (Owned)
        {
            _colorStep = 1;
        }

        // Unowned tiles blend between White and DimGray by 1 - _colorStep, so the amount moves
        // opposite to the hover blend; at step 1 the lerp is skipped.
        if (_colorStep < 1)
            Color = ColorUtils.LerpBetweenColors(
                Microsoft.Xna.Framework.Color.White,
                Microsoft.Xna.Framework.Color.DimGray,
                1 - _colorStep
            );
        else
            Color = Microsoft.Xna.Framework.Color.White;
    }

    private GameObjectLayer _textGol;
    private GameObjectLayer _gol;

    public override void TouchEnded(TouchLocation touch, bool contains)
    {
        base.TouchEnded(touch, contains);
        if (!contains) return;
        if (Price != null && !Owned)
        {
            // "n0" groups thousands with no decimals, e.g. 12500 becomes "12,500" in an English
            // culture; an amount of -1 is shown as "free".
            string priceAmountString = Price.Amount.ToString("n0");
            if (Price.Amount == -1)
            {
                priceAmountString = "free";
            }
            var item = GameData.Shared.Emotes[Type];
            Alert.Present(
              Scene,
              "Purchase Confirmation",
              $"Are you sure you want to purchase the <c#e8e881>{item.Id}<c/> for {priceAmountString} {Price.Currency.GetDeclaredName()}?",
              delegate (int n)
              {
                  // Only choice 0 continues; the handler is attached before sending so the ack is
                  // not missed.
                  if (n != 0) return;
                  Client.AddHandler(WelleMex.Packets.GmPacketType.BuyItemAck, HandleBuyItem);
                  Client.SendPacket(new GmBuyItem
                  {
                      ItemType = Type
                  });
              },
              "Yes",
              "No"
            );
        }
        else if (Owned)
        {
            // Owned tiles report their type; EmotesMenu uses this to fill the selected slot.
            OnMouseClick?.Invoke(Type);
        }
    }

    private bool HandleBuyItem(GmPacket packet)
    {
        GmBuyItemAck ack = (GmBuyItemAck)packet;
        // The ack can arrive off the main thread, so node changes are moved onto it; a failed ack
        // leaves the tile unchanged.
        World.Shared.RunOnMainThread(delegate
        {
            if (!ack.Success) return;
            SetOwned(true);
            Price?.RemoveFromLayers();
            Price?.RemoveFromParent();
            // With Price null and Owned true, later taps go to the OnMouseClick branch instead of
            // the purchase dialog.
            Price = null;
        });
        return true;
    }

    public void ShowToolTip()
    {
        World.Shared.ShowTooltip(_item, false);
    }

    public void CloseTooltip()
    {
        World.Shared.CloseTooltipIfPresent(_item);
    }

    protected override void OnRemoveFromScene(Scene scene)
    {
        // The price tag was also placed in the layers passed to the constructor, so it is taken
        // out of them as well as out of the node tree.
        Price?.RemoveFromLayers();
        base.OnRemoveFromScene(scene);
    }
}

public class EmoteSlot : SpriteNode
{
    private LabelNode _slotCount;
    private ItemObject _emote;
    private Animation ?_animation;
    private static readonly Color Gray = ColorUtils.GetColor("#31353f");
    private static readonly Color Yellow = ColorUtils.GetColor("#f6ca00");
    private static readonly Color White = ColorUtils.GetColor("#ffffff");

    public Action<int> ?OnEmoteSelected;

    private bool _selected;
    private int _index;

    /// <summary>
    /// -1 means the slot is empty: the number label shows and the emote node is hidden.
    /// </summary>
    private short _emoteType = -1;

    public EmoteSlot(int slotCount, GameObjectLayer itemDrawer)
      : base(new Sprite(TextureManager.LocalSprites.Slot, TextureManager.LocalTextures.UI))
    {
        // Slots are numbered from 1 on screen and in Prefs, but reported and indexed from 0, e.g.
        // slot 3 has _index 2.
        _index = slotCount - 1;
        Touchable = true;

        _slotCount = new LabelNode();
        _slotCount.Font = GameFont.Jaunt;
        _slotCount.Text = slotCount.ToString();
        _slotCount.Color = Gray;
        _slotCount.ScaleAspectHeight(Size.Y * 0.7f);
        _slotCount.GrowScale = _slotCount.Scale.X;
        _slotCount.Position = new Vector3(5, -5, 0);
        AddChild(_slotCount);

        var item = GameData.Shared.Emotes[4096];
        var sprite = TextureManager.GetSprite(item.File, item.Index);

        // The emote node's sprite is only a starting texture; SetEmote overwrites its texture and
        // coords.
        _emote = new ItemObject(sprite);
        _emote.ScaleAspectHeight(Size.Y * 0.8f);
        _emote.Hidden = true;
        _emote.GrowScale = _emote.Scale.X;

        AddChild(_emote);
        // Drawn through the item layer while still parented here for position and scale.
        itemDrawer.AddDrawOnly(_emote);

        // Restores the emote saved for this slot; -1 leaves it empty.
        var emoteType = Prefs.get_emote(slotCount);
        if (emoteType == -1) return;
        SetEmote((short)emoteType);
    }

    public override void TouchEnded(TouchLocation touch, bool contains)
    {
        if (!contains) return;

        // A tap on a filled slot empties it, saves -1 and reports -1, instead of selecting it.
        if (_emoteType != -1)
        {
            _selected = false;
            SetEmote(-1);
            OnEmoteSelected?.Invoke(-1);
            return;
        }

        Select();
        _selected = true;
        OnEmoteSelected?.Invoke(_index);
    }

    public override void MouseEntered()
    {
        // A selected slot keeps its enlarged look while the pointer moves over and off it.
        if (_selected) return;
        Highlight();
    }

    public override void MouseExited()
    {
        if (_selected) return;
        ReturnToNormal();
    }

    private void Select()
    {
        if (_emoteType == -1)
        {
            // Running tweens are cleared first so the new scale and colour tweens do not compete
            // with old ones.
            _slotCount.RemoveAllActions();
            _slotCount.RunAction(NodeAction.ScaleTo(_slotCount.GrowScale * 1.2f, StepModifier.Smooth, 0.2f));
        // Same as Highlight except the number turns Yellow rather than White, which marks the slot
        // as chosen.
        _slotCount.RunAction(NodeAction.LerpTo(0.2f, StepModifier.Smooth, _slotCount.Color, Yellow));
        }
        else
        {
            _emote.RemoveAllActions();
            _emote.RunAction(NodeAction.ScaleTo(_emote.GrowScale * 1.2f, StepModifier.Smooth, 0.2f));
        }
    }

    private void Highlight()
    {
        if (_emoteType == -1)
        {
            _slotCount.RemoveAllActions();
            _slotCount.RunAction(NodeAction.ScaleTo(_slotCount.GrowScale * 1.2f, StepModifier.Smooth, 0.2f));
            _slotCount.RunAction(NodeAction.LerpTo(0.2f, StepModifier.Smooth, _slotCount.Color, White));
        }
        else
        {
            _emote.RemoveAllActions();
            _emote.RunAction(NodeAction.ScaleTo(_emote.GrowScale * 1.2f, StepModifier.Smooth, 0.2f));
        }
    }

    private void ReturnToNormal()
    {
        if (_emoteType == -1)
        {
            _slotCount.RemoveAllActions();
            _slotCount.RunAction(NodeAction.ScaleTo(_slotCount.GrowScale, StepModifier.EaseOut, 0.2f));
            _slotCount.RunAction(NodeAction.LerpTo(0.2f, StepModifier.EaseOut, _slotCount.Color, Gray));
        }
        else
        {
            _emote.RemoveAllActions();
            _emote.RunAction(NodeAction.ScaleTo(_emote.GrowScale, StepModifier.EaseOut, 0.2f));
        }
    }

    public void UnSelect()
    {
        _selected = false;
        ReturnToNormal();
    }

    public void SetEmote(short emoteType)
    {
        // Any change of emote also drops the selection look.
        UnSelect();

        // Saves under the 1-based slot number, the same key the constructor reads.
        Prefs.set_emote(_index + 1, emoteType);

        _emoteType = emoteType;

        if (emoteType == -1)
        {
            _emote.Hidden = true;
            _slotCount.Hidden = false;
            return;
        }

        var item = GameData.Shared.Emotes[emoteType];

        _animation = new Animation(item.File, item.Textures[0], item);
        _animation.SetState(AnimationState.Attack);
        _animation.FrameIncremented = SetItemSprite;
        // Shows the current frame at once instead of waiting for the first frame change.
        SetItemSprite(0, _animation.Current);

        _slotCount.Hidden = true;
        _emote.Hidden = false;
    }

    private void SetItemSprite(int id, Sprite sprite)
    {
        var texture = sprite.Texture;
        var coords = sprite.Coords;

        _emote.Texture = texture;
        _emote.Coords = coords;
    }

    public override void Update(ClientTime time)
    {
        base.Update(time);
        // Filled slots animate all the time, unlike shop tiles, which animate only on hover.
        _animation?.Update(time.ElapsedSec);
    }
}
