/*
 * A static object with no shadow, anchored 4 pixels in from the sprite's left edge and 5 pixels up
 * from its bottom.
 */
using FensaLia.Data;
using Microsoft.Xna.Framework;
namespace FensaLia.Main.Src.GameObjects{
public class Object3d:StaticObject{
  public override void proccessDesc(ObjStruct desc)
{base.proccessDesc(desc);anchorPoint=new Vector2(4.0f/src.Width,1-5.0f/src.Height);dropsShadow=false;}}}
