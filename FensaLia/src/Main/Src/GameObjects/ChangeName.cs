/*
 * Renames the player. While the name is still "(unset)", the button reads Change with no currency
 * icon; after that it shows 2000 with a gold icon.
 */
using FensaLia.Networking;
using FensaLia.Networking.Packets.Clients;
namespace FensaLia.Main.Src.GameObjects{
public class ChangeName:InteractiveObject{
  public override string title=>"Change Name";
  bool _first=>map.player.name=="(unset)";
  public override string button=>_first?"Change":"2000";
  public override void onShow(){base.onShow();image=_first?ButtonCurrency.None:ButtonCurrency.Gold;}
  /// <summary>
  /// Asks for keyboard input and sends the text in a ChangeNamePacket; a null keyboard result sends
  /// nothing.
  /// </summary>
  public override void Activate()
{base.Activate();Linker.post("show_keyboard",new KeyboardInfo(){title=$"{(_first?"Set":"Change")} Name",message="Enter a Name. Only A-Z, Max 10 Characters"});Linker.listen("result_keyboard",(st)=>{if(st!=null){Client.shared.Send(new ChangeNamePacket(){name=(string)st});}return true;});}}}
