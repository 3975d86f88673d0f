/*
 * Serializes a login request, an integer type and an account string, as tagged fields: each field
 * is an Int32 tag followed by its value, and an Int32 tag 0 ends the record.
 */
namespace garderel.vellabex
{
public class AccountLoginRequest : Util.ISerializable
{
private int _type;
public int type    {
   get{ return _type; }
   set{ _type=value; }
}
private string _account;
public string account    {
   get{ return _account; }
   set{ _account=value; }
}
public void Write(Util.IStream os){
  os.WriteInt32(1);
  os.WriteInt32(type);
  os.WriteInt32(2);
  os.WriteString(account);
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  int k;
  // Any tag of zero or below ends reading.
  while((k = os.ReadInt32()) > 0)
  {
  switch(k) {
  case 1:
    type = os.ReadInt32();
    break;
  case 2:
    account = os.ReadString();
    break;
  }
  }
}
}
}
