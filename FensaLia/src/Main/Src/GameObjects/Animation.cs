/*
 * Steps a game object through a list of sprite indexes from one texture file, one frame each time
 * the countdown runs out. The owner calls run on every tick with the elapsed milliseconds. set,
 * updateSet, get and reset save or restore the frame cursor and the countdown.
 */
namespace FensaLia.Main.Src.GameObjects{
public class Animation{
  public bool removeOnFinish=false;
  string _file;
  int[] _indexes;
  bool _reverse;
  int _cur;
  int _time;
  public Animation(string file,bool reverse,params int[] indexes)
{_reverse=reverse;_file=file;_indexes=indexes;}
  /// <summary>
  /// When _time is zero or below, run reloads it to frameSpeed, applies the current frame and
  /// advances the cursor. It returns true only on the call that passes the last frame. With
  /// frameSpeed 400 and step 16, the frame changes on call 1 and then every 25 calls.
  /// </summary>
  public bool run(GameObject obj,int frameSpeed,int step)
{var returnValue=false;if(_time<=0){_time=frameSpeed;int index;var src=Engine.Textures.TextureLibrary.GameObjects.sprite(_file,_indexes[_cur],out index);obj.src=src.Item1;obj.src_alt=src.Item2;obj.reverse=_reverse;_cur++;if(_cur>=_indexes.Length){if(removeOnFinish){obj.animation=null;}else{_cur=0;}returnValue=true;}}_time-=step;return returnValue;}
  public void set(int cur,int time)
{_cur=cur;_time=time;}
  /// <summary>
  /// Unlike set, this applies the chosen frame at once; cur must be a valid index into _indexes.
  /// </summary>
  public void updateSet(int cur,int time,GameObject obj)
{_cur=cur;_time=time;int index;var src=Engine.Textures.TextureLibrary.GameObjects.sprite(_file,_indexes[_cur],out index);obj.src=src.Item1;obj.src_alt=src.Item2;obj.reverse=_reverse;}
  public void get(out int cur,out int time)
{cur=_cur;time=_time;}
  public void reset()
{_cur=0;_time=0;}}}
