/*
 * Base for objects the player can use: subclasses supply the title, the button label and the
 * currency icon in image. onShow, onLeave and Activate do nothing by default.
 */
using FensaLia.Main.Src.GameScenes;
using FensaLia.Main.Src.Menus.Tooltips;
namespace FensaLia.Main.Src.GameObjects{
public class InteractiveObject:StaticObject{
  public ButtonCurrency image;
  public virtual string title=>"Object";
  public virtual string button=>"Button";
  public virtual void onShow(){}
  public virtual void onLeave(GameScene gs){}
  public virtual void Activate(){}}}
