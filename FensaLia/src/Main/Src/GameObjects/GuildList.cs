/*
 * Shows the guild's members. The first Activate registers a GUILDLIST handler, shows a loading
 * overlay and requests the list. The reply is cached, so later activations open the menu at once.
 * dispose unregisters the handler.
 */
using System.Linq;
using System.Collections.Generic;
using FensaLia.Networking;
using FensaLia.Networking.Packets;
using FensaLia.Networking.Packets.Clients;
using FensaLia.Networking.Packets.Servers;
using FensaLia.Networking.Packets.Utils;
using FensaLia.Main.Src.CustomNodes;
using FensaLia.Main.Src.Menus;
namespace FensaLia.Main.Src.GameObjects{
public class GuildList:InteractiveObject{
  public override string title=>"Guild Chronicle";
  public override string button=>"View";
  List<SimpleGuildMember> members;
  LoadingOverlay loading;
  public override void Activate()
{base.Activate();if(members==null){PacketHandler.AddHandler(PacketType.GUILDLIST,handleGuildList);loading=new LoadingOverlay(scene);scene.addChild(loading);loading.show();Client.shared.Send(new GetGuildListPacket());}else{showMembers();}}
  public override void dispose()
{base.dispose();PacketHandler.RemoveHandler(PacketType.GUILDLIST,handleGuildList);}
  /// <summary>
  /// Replaces the cached members with the packet's list, removes the overlay and opens the menu.
  /// </summary>
  bool handleGuildList(Packet packet)
{var gl=(packet as GuildListPacket);members=gl.Members.ToList();loading.dispose();showMembers();return true;}
  /// <summary>
  /// The player's own entry is matched by name, and First throws if the player is not among the
  /// members.
  /// </summary>
  void showMembers()
{MainGame.Log("Showing Guild List",true);var playerName=map.player.name;scene.addChild(new GuildListMenu(scene.size,members,members.Where(a=>a.Name==playerName).First()));}}}
