/*
 * On Activate, sends a UsePortalPacket with this portal's gameId. The title starts as the
 * description's Id and is replaced by the Name stat. The Inventory0 stat is stored in _worldId.
 */
using FensaLia.Data;
using FensaLia.Networking;
using FensaLia.Networking.Packets.Clients;
using FensaLia.Networking.Packets.Servers;
using FensaLia.Main.Src.ParticleSystems;
using FensaLia.Main.Src.ParticleSystems.ObjectEffects;
namespace FensaLia.Main.Src.GameObjects{
public class Portal:InteractiveObject{
  private string _title="Portal";
  int _worldId;
  public override string title=>_title;
  public override string button=>"Enter";
  public override void proccessDesc(ObjStruct desc){base.proccessDesc(desc);_title=desc.Id;}
  public override void processStat(Stat stat,bool first)
{base.processStat(stat,first);switch (stat.type){case StatsType.Inventory0:{_worldId=stat.value;break;}case StatsType.Name:{_title=stat.strValue;break;}default:{break;}}}
  public override void Activate()
{Client.shared.Send(new UsePortalPacket(){portalId=gameId});}}
}
