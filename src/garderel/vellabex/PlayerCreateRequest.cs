/*
 * Sends the account, name and icon strings as tags 2, 3 and 4, then tag 0.
 */
namespace garderel.vellabex
{
public class PlayerCreateRequest : Util.ISerializable
{
private string _account;
public string account    {
   get{ return _account; }
   set{ _account=value; }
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
public void Write(Util.IStream os){
  // Numbering starts at 2 here and there is no tag 1. Read matches only tags 2 to 4, so both sides
  // must keep these numbers.
  os.WriteInt32(2);
  os.WriteString(account);
  os.WriteInt32(3);
  os.WriteString(name);
  os.WriteInt32(4);
  os.WriteString(icon);
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  int k;
  while((k = os.ReadInt32()) > 0)
  {
  switch(k) {
  case 2:
    account = os.ReadString();
    break;
  case 3:
    name = os.ReadString();
    break;
  case 4:
    icon = os.ReadString();
    break;
  }
  }
}
}
}
