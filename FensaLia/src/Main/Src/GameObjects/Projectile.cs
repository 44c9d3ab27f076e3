/*
 * Moves a projectile from its start point along a path, rotated by angle and driven by elapsed
 * seconds; spinning projectiles turn 1.5 PI per second.
 */
using System;
using FensaLia.Networking.Packets.Servers;
using FensaLia.Data;
using FensaLia.Main.Engine;
using FensaLia.Main.Engine.Concurrent;
using Microsoft.Xna.Framework;
namespace FensaLia.Main.Src.GameObjects{
/// <summary>
/// Position is start plus a path offset, rotated by angle and worked out from the seconds elapsed.
/// </summary>
public class Projectile:GameObject{
  public ProjData data;
  public ProjInfo info;
  public ConcurrentList<int> hit=new ConcurrentList<int>();
  public float time=0;
  public Vector2 start;
  public float angle;
  public Entity owner;
  public override void dispose(){base.dispose();owner=null;}
  public override void update(GameTime time)
{base.update(time);this.time+=time.ElapsedGameTime.Milliseconds/1000.0f;if(((ProjStruct)desc).spins){rotation-=Angle.PI*(time.ElapsedGameTime.Milliseconds/1000.0f)*1.5f;}SetPosition(start+rotatePos(angle,processPosition(this.time)),false);}
  /// <summary>
  /// Offsets are in scene units, speed times 40 per second. Path 0 is straight, 1 adds a 10-unit
  /// sine wobble, 2 loops within 40 units at any speed, 3 switches formula after Lifetime / 2, and
  /// any other path stays at start.
  /// </summary>
  Vector2 processPosition(float time)
{switch(info.Path){case 0:{return new Vector2(time*(float)(info.Speed*40),0);}case 1:{return new Vector2(time*(float)(info.Speed*40),(float)Math.Sin(time*12d)*10);}case 2:{return new Vector2((float)Math.Sin(time*3d)*40,(float)Math.Sin(time*2d)*40);}case 3:{float midpoint=(float)info.Lifetime/2.0f;if(time>midpoint){return new Vector2((midpoint-time)*(float)(info.Speed*40),0);}else{return new Vector2(time*(float)(info.Speed*40),0);}}default:{return Vector2.Zero;}}}}
}
