/*
 * Puts a player's seven fields on an Util.IStream in tag order 1 to 7 and ends with a 0 tag, each
 * tag an Int32 before its value. Id is written as an Int64, and name and avatar are written as
 * strings.
 */
using System;
namespace garderel.vellabex
{
/// <summary>
/// A player as others see it.
/// </summary>
public class ProtoPlayer : Util.ISerializable
{
private long _Id;
public long Id    {
   get{ return _Id; }
   set{ _Id=value; }
}
private string _name;
public string name    {
   get{ return _name; }
   set{ _name=value; }
}
private int _lv;
public int lv    {
   get{ return _lv; }
   set{ _lv=value; }
}
private int _pvp;
public int pvp    {
   get{ return _pvp; }
   set{ _pvp=value; }
}
private string _avatar;
public string avatar    {
   get{ return _avatar; }
   set{ _avatar=value; }
}
private int _framework;
public int framework    {
   get{ return _framework; }
   set{ _framework=value; }
}
private int _lsag;
public int lsag    {
   get{ return _lsag; }
   set{ _lsag=value; }
}
public void Write(Util.IStream os){
  os.WriteInt32(1);
  os.WriteInt64(Id);
  os.WriteInt32(2);
  os.WriteString(name);
  os.WriteInt32(3);
  os.WriteInt32(lv);
  os.WriteInt32(4);
  os.WriteInt32(pvp);
  os.WriteInt32(5);
  os.WriteString(avatar);
  os.WriteInt32(6);
  os.WriteInt32(framework);
  os.WriteInt32(7);
  os.WriteInt32(lsag);
  os.WriteInt32(0);
}
/// <summary>
/// Takes tags in any order until one is not positive. A tag left out keeps the field's current
/// value, and a repeated one keeps the last value read.
/// </summary>
public void Read(Util.IStream os){
  int k;
  while((k = os.ReadInt32()) > 0)
  {
  switch(k) {
  case 1:
    Id = os.ReadInt64();
    break;
  case 2:
    name = os.ReadString();
    break;
  case 3:
    lv = os.ReadInt32();
    break;
  case 4:
    pvp = os.ReadInt32();
    break;
  case 5:
    avatar = os.ReadString();
    break;
  case 6:
    framework = os.ReadInt32();
    break;
  case 7:
    lsag = os.ReadInt32();
    break;
  }
  }
}
}
}
