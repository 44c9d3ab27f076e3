/*
 * A text label drawn on the ground. The Name stat sets the text, the object casts no shadow, and
 * the layer is fixed at -99999 so it sits below objects layered by their Y. draw places the string
 * 20 units above the position at half the current scale, then draws the sprite.
 */
using FensaLia.Data;
using FensaLia.Networking.Packets.Servers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoGame.Extended.BitmapFonts;
namespace FensaLia.Main.Src.GameObjects{
public class GroundText:GameObject{
  public string text="";
  public override void setLayer(float y){layer=-99999;}
  public override void proccessDesc(ObjStruct desc){base.proccessDesc(desc);dropsShadow=false;}
  public override void processStat(Stat stat,bool first){base.processStat(stat,first);if(stat.type==StatsType.Name){text=stat.strValue;}}
  /// <summary>
  /// The text is measured with MainGame.Font and scaled by sc, then shifted back by half that size
  /// so it centres on the midpoint. For example, currentScale 2 gives sc 1, so the text is drawn at
  /// full size.
  /// </summary>
  public override void draw(SpriteBatch spriteBatch,Vector2 currentPosition,float currentRotation,Vector2 currentScale,float currentAlpha)
{var sc=(currentScale/2);var textLength=(Vector2)(MainGame.Font.MeasureString(text))*sc;var midpoint=position+new Vector2(0,-20);var destination=currentPosition+(midpoint)*(currentScale*scale)-(textLength/2);spriteBatch.DrawString(MainGame.font(true,true),text,destination,Color.White,0,Vector2.Zero,sc,SpriteEffects.None,0);base.draw(spriteBatch,currentPosition,currentRotation,currentScale,currentAlpha);}
  public GroundText(){}}
}
