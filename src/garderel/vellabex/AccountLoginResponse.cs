/*
 * Carries a login result code, an account, an address string and a server id. Write puts ret under
 * tag 1 and the other fields under tags 3 to 5, then closes the record with tag 0; Read matches
 * the same numbers.
 */
namespace garderel.vellabex
{
public class AccountLoginResponse : Util.ISerializable
{
public enum Result
{
  Norm = 1,
  NotExistOrMissPwd = 2,
  NoSrv = 3,
};
private AccountLoginResponse.Result _ret;
public AccountLoginResponse.Result ret    {
   get{ return _ret; }
   set{ _ret=value; }
}
private string _account;
public string account    {
   get{ return _account; }
   set{ _account=value; }
}
private string _ipAddr;
public string ipAddr    {
   get{ return _ipAddr; }
   set{ _ipAddr=value; }
}
private int _srvId;
public int srvId    {
   get{ return _srvId; }
   set{ _srvId=value; }
}
public void Write(Util.IStream os){
  os.WriteInt32(1);
  os.WriteInt32((int)ret);
  os.WriteInt32(3);
  os.WriteString(account);
  os.WriteInt32(4);
  os.WriteString(ipAddr);
  os.WriteInt32(5);
  os.WriteInt32(srvId);
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  int k;
  while((k = os.ReadInt32()) > 0)
  {
  switch(k) {
  case 1:
    // The cast does no range check, so a value other than Norm, NotExistOrMissPwd or NoSrv is kept
    // as an unnamed Result and is not rejected.
    ret = (AccountLoginResponse.Result)os.ReadInt32();
    break;
  case 3:
    account = os.ReadString();
    break;
  case 4:
    ipAddr = os.ReadString();
    break;
  case 5:
    srvId = os.ReadInt32();
    break;
  }
  }
}
}
}
