/*
 * Creates a guild when the player has none and leaves the current guild otherwise. An empty
 * guildName counts as having no guild.
 */
using FensaLia.Networking;
using FensaLia.Networking.Packets.Clients;
namespace FensaLia.Main.Src.GameObjects{
public class CreateGuild:InteractiveObject{
  public override string title=>_hasGuild?"Leave Guild":"Create Guild";
  bool _hasGuild=>map.player.guildName!="";
  public override string button=>_hasGuild?"Leave":"1000";
  public override void onShow(){base.onShow();image=_hasGuild?ButtonCurrency.None:ButtonCurrency.Glory;}
  /// <summary>
  /// On the create path the keyboard result is checked here first: over 14 characters, or less than
  /// 1000 glory, shows a red message instead of sending. On the leave path a confirmation dialog
  /// sends LeaveGuildPacket only for button 0, the "Yes" choice.
  /// </summary>
  public override void Activate()
{base.Activate();if(!_hasGuild){Linker.post("show_keyboard",new KeyboardInfo(){title="Guild Name",message="Enter a Guild Name. Only A-Z, Max 14 Characters"});Linker.listen("result_keyboard",(st)=>{if(st!=null&&map!=null&&map.player!=null){var result=(string)st;if(result.Length>14){map.player.message("Name is too long, Try again.",0xFF0000);}else if(map.player.glory<1000){map.player.message("Not Enough Glory",0xFF0000);}else{Client.shared.Send(new CreateGuildPacket(){name=result});}}return true;});}else{MainGame.Message(new MessageInfo("Are you sure?",$"Are you sure you want to leave \"{map.player.guildName}\"?",(button)=>{if(button==0){Client.shared.Send(new LeaveGuildPacket());}return;},"Yes","No"));}}}
}
