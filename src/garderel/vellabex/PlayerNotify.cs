/*
 * Carries a player's id, name, icon, total experience, two 64-bit time values and an integer
 * support value. Each field is written as its tag and then its value, and tag 0 ends the record.
 */
namespace garderel.vellabex
{
public class PlayerNotify : Util.ISerializable
{
private long _playerId;
public long playerId    {
   get{ return _playerId; }
   set{ _playerId=value; }
}
private string _name;
public string name    {
   get{ return _name; }
   set{ _name=value; }
}
private string _icon;
public string icon    {
   get{ return _icon; }
   set{ _icon=value; }
}
private int _totalExp;
public int totalExp    {
   get{ return _totalExp; }
   set{ _totalExp=value; }
}
private long _onlineTime;
public long onlineTime    {
   get{ return _onlineTime; }
   set{ _onlineTime=value; }
}
private long _loginAt;
public long loginAt    {
   get{ return _loginAt; }
   set{ _loginAt=value; }
}
private int _support;
public int support    {
   get{ return _support; }
   set{ _support=value; }
}
public void Write(Util.IStream os){
  os.WriteInt32(1);
  os.WriteInt64(playerId);
  os.WriteInt32(2);
  os.WriteString(name);
  os.WriteInt32(3);
  os.WriteString(icon);
  // Tag 4 is not used; totalExp goes under tag 5, and Read matches the same number, so the
  // numbering must stay the same on both sides.
  os.WriteInt32(5);
  os.WriteInt32(totalExp);
  os.WriteInt32(6);
  os.WriteInt64(onlineTime);
  os.WriteInt32(7);
  os.WriteInt64(loginAt);
  os.WriteInt32(8);
  os.WriteInt32(support);
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  int k;
  // Tags are handled in whatever order they arrive, and fields whose tags are absent keep their
  // current values.
  while((k = os.ReadInt32()) > 0)
  {
  switch(k) {
  case 1:
    playerId = os.ReadInt64();
    break;
  case 2:
    name = os.ReadString();
    break;
  case 3:
    icon = os.ReadString();
    break;
  case 5:
    totalExp = os.ReadInt32();
    break;
  case 6:
    onlineTime = os.ReadInt64();
    break;
  case 7:
    loginAt = os.ReadInt64();
    break;
  case 8:
    support = os.ReadInt32();
    break;
  }
  }
}
}
}
