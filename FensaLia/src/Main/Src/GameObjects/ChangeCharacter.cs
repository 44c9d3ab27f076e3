/*
 * Sends a portal request with id -2 and, when the next CHARINFO packet arrives, fades to the
 * character selection scene.
 */
using System;
using FensaLia.Networking;
using FensaLia.Networking.Packets;
using FensaLia.Networking.Packets.Clients;
using FensaLia.Main.Src.GameScenes;
namespace FensaLia.Main.Src.GameObjects{
public class ChangeCharacter:InteractiveObject{
  DateTime LastUsed=DateTime.Now.AddDays(-1);
  public override string title=>"Change Character";
  public override string button=>"Change";
  /// <summary>
  /// Presses within 3 seconds of the last accepted one are ignored. LastUsed starts a day in the
  /// past, so the first press always goes through.
  /// </summary>
  public override void Activate()
{if((DateTime.Now-LastUsed).TotalSeconds>3){LastUsed=DateTime.Now;Client.shared.Send(new UsePortalPacket(){portalId=-2});Networking.Packets.Utils.PacketHandler.AddHandler(PacketType.CHARINFO,(y)=>{{MainGame.FadeTo(new CharacterSelectionScene(MainGame.currentScene.size));return true;}});}}}
}
