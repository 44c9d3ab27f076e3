/*
 * Base class for map objects. create picks a subclass from the Class named in an object
 * description. proccessDesc then sets scale, texture and the add/remove sounds from that
 * description, processStat applies server stats, and update drives the current Animation.
 * SetPosition keeps the shadow and draw layer in step with the object. A shared list of recent ids
 * stops the add sound from replaying for the same gameId.
 */
using System;
using FensaLia.Data;
using FensaLia.Main.Engine.Actions;
using FensaLia.Main.Engine.Concurrent;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Src.CustomNodes;
using FensaLia.Main.Src.ParticleSystems;
using FensaLia.Main.Src.ParticleSystems.ObjectEffects;
using FensaLia.Networking.Packets.Servers;
using MonoGame.Extended.BitmapFonts;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
namespace FensaLia.Main.Src.GameObjects{
public class GameObject:GameObjectNode{
  /// <summary>
  /// Holds up to 100 recent gameIds; adding the 101st drops the oldest.
  /// </summary>
  public static ConcurrentList<int> addSoundPlayed=new ConcurrentList<int>();
  public static string className=typeof(GameObject).AssemblyQualifiedName.Replace("GameObject","@").Replace("@s","GameObjects");
  /// <summary>
  /// Milliseconds per animation frame. With more than one entry, update picks a random entry after
  /// each full animation cycle.
  /// </summary>
  public int[] frameSpeed=new int[]{400};
  private Animation _animation;
  /// <summary>
  /// Assigning a different animation resets it to frame 0 with a zero countdown, so its first frame
  /// is applied on the next update.
  /// </summary>
  public Animation animation{get=>_animation;set{if(_animation!=value){_animation=value;if(_animation!=null){_animation.reset();}}}}
  private int fpsIndex;
  public int gameId;
  public int lastTick;
  public ObjStruct desc;
  public bool dropsShadow=true;
  public SpriteNode shadow;
  public SoundEffect sfx_onAdd;
  public SoundEffect sfx_onRemove;
  public Map map;
  public virtual void SetPosition(Vector2 value,bool b=false){position=value;if(shadow!=null){shadow.position=value;}setLayer(value.Y);}
  public GameObject(){}
  /// <summary>
  /// The remove sound is played here, before sfx_onRemove is cleared.
  /// </summary>
  public override void dispose(){base.dispose();map=null;sfx_onAdd=null;playSound(sfx_onRemove);sfx_onRemove=null;}
  public virtual bool canAdd{get=>true;}
  /// <summary>
  /// Static objects take a random texture index from their Random list instead of desc.Index.
  /// </summary>
  public virtual void proccessDesc(ObjStruct desc){this.desc=desc;scale=new Vector2((float)desc.Size);var textureId=desc.Index;if(desc is StaticObjectStruct){var d=desc as StaticObjectStruct;textureId=d.Random[MainGame.Rnd.Next(d.Random.Length)];}setup(desc.File,textureId);sfx_onAdd=getSound(desc.AddSfx);sfx_onRemove=getSound(desc.RemoveSfx);}
  public override void onAdd(){base.onAdd();if(!addSoundPlayed.Contains(gameId)){addSoundPlayed.Add(gameId);if(addSoundPlayed.Count>100){addSoundPlayed.RemoveAt(0);}playSound(sfx_onAdd);}}
  public static ParticleSystem systemForName(string name)
{switch(name){case "Money":{return new MoneyEffect();}case "Skulls":{return new SkullEffect();}case "Hearts":{return new FensaLia.Main.Src.ParticleSystems.SkinEffects.HeartEffect();}case "Banner":{return new BannerEffect();}case "Snow":{return new FensaLia.Main.Src.ParticleSystems.SkinEffects.SnowEffect();}default:{return null;}}}
  public void playSound(SoundEffect effect)
{if(effect==null||Globals.muted){return;}try{effect.Play();}catch(Exception ){}}
  /// <summary>
  /// An empty name means no sound.
  /// </summary>
  public SoundEffect getSound(string name){if(name==""){return null;}return SoundLibrary.effect(name);}
  public virtual void processStat(Stat stat,bool first){switch(stat.type){default:{break;}}}
  public virtual void setLayer(float y){layer=y;}
  /// <summary>
  /// For Class "Portal" the name becomes "...GameObjects.Portal, &lt;assembly&gt;". The type needs
  /// a parameterless constructor for Activator.CreateInstance.
  /// </summary>
  public static GameObject create(ObjStruct str)
{var type=GetType(className.Replace("@",str.Class));return (GameObject)Activator.CreateInstance(type);}
  /// <summary>
  /// Tries Type.GetType first, then each loaded assembly in turn, and returns null if none of them
  /// knows the name.
  /// </summary>
  public static Type GetType(string typeName){var type=Type.GetType(typeName);if(type!=null){return type;}foreach (var a in AppDomain.CurrentDomain.GetAssemblies()){type=a.GetType(typeName);if(type!=null){return type;}}return null;}
  /// <summary>
  /// With several frame speeds, a finished cycle picks a new random fpsIndex for the next cycle.
  /// </summary>
  public override void update(GameTime time)
{if(animation!=null){if(frameSpeed.Length>1){if(animation.run(this,frameSpeed[fpsIndex],time.ElapsedGameTime.Milliseconds)){fpsIndex=MainGame.Rnd.Next(frameSpeed.Length);return;}}else{animation.run(this,frameSpeed[fpsIndex],time.ElapsedGameTime.Milliseconds);}}}}}
