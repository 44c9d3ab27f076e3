/*
 * Activating this object opens a buy-gold menu on layer 20 of the current scene; the scene must be
 * a GameScene.
 */
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Src.GameScenes;
using FensaLia.Main.Src.Menus;
namespace FensaLia.Main.Src.GameObjects{
public class BuyGold:InteractiveObject{
  public override string title=>"Buy Gold";
  public override string button=>"Buy";
  public override void Activate()
{var buy=new BuyGoldMenu(scene.size);buy.layer=20;(scene as GameScene).addChild(buy);}}}
