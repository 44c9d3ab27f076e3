/*
 * Shows a purchasable item or object whose content arrives through stats. Inventory0 picks the
 * descriptor, sprite, count label and skin effect, Gold sets the price shown on the button, and
 * Glory picks the currency icon. While the object is shown, a textile item is previewed on the
 * player by swapping one player mask; onLeave puts the saved mask back, so the two calls must
 * pair. Activate sends the buy request and may post a local purchase notice.
 */
using System;
using FensaLia.Data;
using FensaLia.Networking;
using FensaLia.Networking.Packets.Servers;
using FensaLia.Main.Engine;
using FensaLia.Main.Engine.Actions;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Src.GameScenes;
using FensaLia.Main.Src.Menus.Tooltips;
using FensaLia.Main.Src.ParticleSystems.SkinEffects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace FensaLia.Main.Src.GameObjects{
/// <summary>
/// Shop object for an item or object id. Textile items preview on the player while the tooltip is
/// open.
/// </summary>
public class BuyableItem:InteractiveObject{
  /// <summary>
  /// Replaced by the descriptor Id in proccessDesc and again when Inventory0 arrives.
  /// </summary>
  private string _title="Buy";
  int _cost;
  ObjStruct _toBuy;
  LabelNode _count;
  /// <summary>
  /// A value of -1 means the item is not a textile, so neither the preview nor the masked draw
  /// runs.
  /// </summary>
  int maskIndex=-1;
  string file="";
  public ParticleSystem effect;
  /// <summary>
  /// Chooses the player slot the preview swaps: true uses mask1, false uses mask2.
  /// </summary>
  bool large=true;
  public override string title=>_title;
  public override string button=>_cost.ToString();
  /// <summary>
  /// Pops in from zero scale, overshooting to 1.2 before settling at 0.9.
  /// </summary>
  public override void proccessDesc(ObjStruct desc){base.proccessDesc(desc);_title=desc.Id;scale=Vector2.Zero;run(GAction.sequence(GAction.scaleTo(1.2f,0.5f,StepType.linear),GAction.scaleTo(0.9f,0.2f,StepType.linear)));}
  /// <summary>
  /// An Inventory0 value whose item type is in the items table is bought as an item; any other
  /// value is looked up in the objects table. The anchor sits 4 px above the sprite bottom, so a 40
  /// px sprite gives 1 - 4/40 = 0.9. The count label shows Count + 1 and only appears when Count is
  /// above 0. A Glory value of 0 selects the gold icon.
  /// </summary>
  public override void processStat(Stat stat,bool first)
{base.processStat(stat,first);switch (stat.type){case StatsType.Inventory0:{var item=new Item(stat.value);if(DataLibrary.items.ContainsKey(item.GetItemType())){_toBuy=DataLibrary.items[(short)stat.value];if(_toBuy is TextileStruct){maskIndex=(_toBuy as TextileStruct).Textile;large=(_toBuy as TextileStruct).Large;file=_toBuy.File;}}else{_toBuy=DataLibrary.objects[(short)stat.value];}if(effect!=null){effect.dispose();effect=null;}_title=_toBuy.Id;setup(_toBuy.File,_toBuy.Index);if(shadow!=null){shadow.scale=new Vector2(src.Width*1.1f/shadow.texture.Width);}anchorPoint=new Vector2(0.5f,1-4.0f/src.Height);scale=scale*0.8f;if(item.Count>0){_count=new LabelNode();_count.outlined=true;_count.bold=true;_count.text="x"+(item.Count+1);_count.hAlign=HorizontalAlignment.Right;_count.vAlign=VerticalAlignment.Bottom;_count.textSize=src.Height*0.4f;_count.position=new Vector2(src.Width*0.475f,4);addChild(_count);}if(_toBuy is SkinStruct){var skin=(_toBuy as SkinStruct).Effect;if(skin!=""){effect=systemForName(skin);if(effect!=null&&parent!=null){addChild(effect);effect.emit();}}}break;}case StatsType.Gold:{_cost=stat.value;break;}case StatsType.Glory:{image=stat.value==0?ButtonCurrency.Gold:ButtonCurrency.Glory;break;}default:{break;}}}
  /// <summary>
  /// The current mask is saved in charPreTexMask1 or charPreTexMask2 before the preview mask
  /// replaces it.
  /// </summary>
  public override void onShow()
{base.onShow();var gs=scene as GameScene;if(_toBuy is ItemStruct){gs.showTooltip(new ItemToolTip(new Item((int)_toBuy.Type),new Vector2(scene.size.X*0.4f,scene.size.Y),false),12);}if(maskIndex>=0&&gs.map.player!=null){if(large){gs.map.player.charPreTexMask1=gs.map.player.mask1;gs.map.player.mask1=maskIndex;}else{gs.map.player.charPreTexMask2=gs.map.player.mask2;gs.map.player.mask2=maskIndex;}}}
  /// <summary>
  /// This only restores the slot that onShow swapped, using the same large flag.
  /// </summary>
  public override void onLeave(GameScene gs)
{base.onLeave(gs);if(maskIndex>=0&&gs.map.player!=null){if(large){gs.map.player.mask1=gs.map.player.charPreTexMask1;}else{gs.map.player.mask2=gs.map.player.charPreTexMask2;}}}
  /// <summary>
  /// The packet is always sent. The notice is posted once, for the first blank slot among the first
  /// 8, and only when gold covers the cost.
  /// </summary>
  public override void Activate()
{var packet=new Networking.Packets.Clients.BuyPacket();packet.id=gameId;Client.shared.Send(packet);if(map.player.gold>=_cost){for (int i=0;i<8;i++){if(map.player.inventory[i].IsBlank){Linker.post("gai_boughtitem",new BoughtItem(){Id=_toBuy.Id,Cost=_cost});return;}}}}
  /// <summary>
  /// The masked path mirrors the one in ItemNode. Setting skipDraw keeps base.draw from drawing the
  /// sprite a second time.
  /// </summary>
  public override void draw(SpriteBatch spriteBatch,Vector2 currentPosition,float currentRotation,Vector2 currentScale,float currentAlpha)
{if(hidden||Engine.Textures.TextureLibrary.GameObjects.sheets[0]==null){return;}if(maskIndex>=0){drawOffset=new Vector2(anchorPoint.X*src.Width,anchorPoint.Y*src.Height);
// Drawing is skipped when the sprite lies more than its own size outside the screen.
var sca=currentScale*scale;sca=new Vector2(roundScale(sca.X,src.Width),roundScale(sca.Y,src.Height));var col=color;var rot=currentRotation+rotation;var destination=currentPosition+rotatePos(currentRotation,new Vector2(position.X,position.Y-height/2f)*currentScale)-rotatePos((currentRotation+rotation),drawOffset*sca);destination=new Vector2((int)(destination.X+0.5),(int)(destination.Y+0.5+yOffset*sca.Y));var cropWid=src.Width*sca.X;var cropHei=src.Height*sca.Y;if(destination.X<-cropWid||destination.Y<-cropHei||destination.X>MainGame.ScreenSize.X+cropWid||destination.Y>MainGame.ScreenSize.Y+cropHei){return;}var cr=new Rectangle(src.X+crop.X,src.Y+crop.Y,crop.Width,crop.Height);var cr2=src_alt;if(cr2.X!=-1){cr2=new Rectangle(src_alt.X+crop.X,src_alt.Y+crop.Y,crop.Width,crop.Height);}Engine.Textures.TextureLibrary.DrawMaskedSprite(spriteBatch,file,cr,cr2,maskIndex,-1,alt,destination,rot,sca,col,reverse,currentAlpha*alpha);skipDraw=true;}else{skipDraw=false;}base.draw(spriteBatch,currentPosition,currentRotation,currentScale,currentAlpha);}}
}
