/*
 * Serializes an account string, an icon string and a 64-bit player id as tags 1, 2 and 3, then tag
 * 0.
 */
namespace garderel.vellabex
{
public class LoginRequest : Util.ISerializable
{
private string _account;
public string account    {
   get{ return _account; }
   set{ _account=value; }
}
private string _icon;
public string icon    {
   get{ return _icon; }
   set{ _icon=value; }
}
private long __playerId;
/// <summary>
/// The property is named _playerId and its backing field __playerId. Write and Read use the
/// property under tag 3.
/// </summary>
public long _playerId    {
   get{ return __playerId; }
   set{ __playerId=value; }
}
public void Write(Util.IStream os){
  os.WriteInt32(1);
  os.WriteString(account);
  os.WriteInt32(2);
  os.WriteString(icon);
  os.WriteInt32(3);
  os.WriteInt64(_playerId);
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  int k;
  while((k = os.ReadInt32()) > 0)
  {
  switch(k) {
  case 1:
    account = os.ReadString();
    break;
  case 2:
    icon = os.ReadString();
    break;
  case 3:
    _playerId = os.ReadInt64();
    break;
  }
  }
}
}
}
