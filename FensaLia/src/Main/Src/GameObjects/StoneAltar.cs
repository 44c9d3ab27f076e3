/*
 * An altar that sends ActivateObjectPacket with its gameId when activated, at most once every 3
 * seconds. Its title comes from the description's Id.
 */
using System;
using FensaLia.Data;
using FensaLia.Networking;
using FensaLia.Networking.Packets;
using FensaLia.Networking.Packets.Clients;
using FensaLia.Networking.Packets.Servers;
using FensaLia.Main.Src.ParticleSystems;
using FensaLia.Main.Src.ParticleSystems.ObjectEffects;
namespace FensaLia.Main.Src.GameObjects{
public class StoneAltar:InteractiveObject{
  private string _title="Stone Altar";
  DateTime lastUse=DateTime.Now.AddDays(-1);
  public override string title=>_title;
  public override string button=>"Activate";
  public override void proccessDesc(ObjStruct desc){base.proccessDesc(desc);_title=desc.Id;}
  public override void processStat(Stat stat,bool first)
{base.processStat(stat,first);}
  /// <summary>
  /// lastUse starts a day in the past, so the first press always sends.
  /// </summary>
  public override void Activate()
{if(lastUse.AddSeconds(3)<DateTime.Now){lastUse=DateTime.Now;Client.shared.Send(new ActivateObjectPacket(){objId=gameId});}}}
}
