/*
 * Sends a message to the whole guild. The Inventory0 stat sets minToUse, a wait in minutes shown
 * on the button. While minToUse is above zero, Activate does nothing.
 */
using FensaLia.Networking;
using FensaLia.Networking.Packets.Clients;
using FensaLia.Networking.Packets.Servers;
namespace FensaLia.Main.Src.GameObjects{
public class GuildMessage:InteractiveObject{
  public int minToUse=0;
  public override string title=>"Guild Message";
  public override string button=>minToUse>0?$"{minToUse} Minutes":"Send";
  /// <summary>
  /// A null or empty keyboard result sends nothing. Text longer than 30 characters is cut to its
  /// first 30 before sending.
  /// </summary>
  public override void Activate()
{base.Activate();if(minToUse<=0){Linker.post("show_keyboard",new KeyboardInfo(){title="Guild Message",message="Enter a Message to send to your Guild. Max 30 Characters"});Linker.listen("result_keyboard",(obj)=>{if(obj!=null){var res=(string)obj;if(!string.IsNullOrEmpty(res)){if(res.Length>30){res=res.Substring(0,30);}Client.shared.Send(new GuildMessagePacket(){Message=res});}}return true;});}}
  public override void processStat(Stat stat,bool first)
{base.processStat(stat,first);switch (stat.type){case StatsType.Inventory0:{minToUse=stat.value;break;}default:{break;}}}
  public override void dispose(){base.dispose();}}}
