/*
 * A guild banner that players can take. Activate sends a take request carrying this object's id. A
 * Level stat picks which static object description supplies the sprite, and the shadow and anchor
 * are then fitted to that sprite.
 */
using FensaLia.Data;
using FensaLia.Networking;
using FensaLia.Networking.Packets.Clients;
using FensaLia.Networking.Packets.Servers;
using FensaLia.Main.Engine.Nodes;
using Microsoft.Xna.Framework;
namespace FensaLia.Main.Src.GameObjects{
public class BannerDisplay:InteractiveObject{
  public override string title=>"Guild Banner";
  public override string button=>"Take";
  public override void Activate()
{Client.shared.Send(new GuildTakeBannerPacket(){ObjId=gameId});}
  /// <summary>
  /// The Level stat's value is the key into DataLibrary.objects. The shadow ends up 1.1 times the
  /// sprite's width, and the anchor sits 4 pixels above the sprite's bottom edge.
  /// </summary>
  public override void processStat(Stat stat,bool first)
{base.processStat(stat,first);switch (stat.type){case StatsType.Level:{var obj=DataLibrary.objects[(short)stat.value] as StaticObjectStruct;setup(obj.File,obj.Index);shadow.scale=new Vector2(src.Width*1.1f/shadow.texture.Width);anchorPoint=new Vector2(0.5f,1-4.0f/src.Height);break;}default:{break;}}}
  public override void dispose()
{base.dispose();
}}}
