/*
 * Carries an integer ret, a Result status, a 64-bit value and a recoverPvp flag under tags 1 to 4,
 * closed by tag 0.
 */
namespace garderel.vellabex
{
public class LoginResponse : Util.ISerializable
{
public enum Result
{
  /// <summary>
  /// Normal is 0, so a new response, or one whose tag 2 is missing, reads as Normal.
  /// </summary>
  Normal = 0,
  NeedPlayer = 1,
};
private int _ret;
public int ret    {
   get{ return _ret; }
   set{ _ret=value; }
}
private LoginResponse.Result _status;
public LoginResponse.Result status    {
   get{ return _status; }
   set{ _status=value; }
}
private long _value;
public long value    {
   get{ return _value; }
   set{ _value=value; }
}
private bool _recoverPvp;
public bool recoverPvp    {
   get{ return _recoverPvp; }
   set{ _recoverPvp=value; }
}
public void Write(Util.IStream os){
  os.WriteInt32(1);
  os.WriteInt32(ret);
  os.WriteInt32(2);
  os.WriteInt32((int)status);
  os.WriteInt32(3);
  os.WriteInt64(value);
  os.WriteInt32(4);
  os.WriteBoolean(recoverPvp);
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  int k;
  while((k = os.ReadInt32()) > 0)
  {
  switch(k) {
  case 1:
    ret = os.ReadInt32();
    break;
  case 2:
    // The cast does no range check, so integers other than 0 and 1 pass through as unnamed Result
    // values.
    status = (LoginResponse.Result)os.ReadInt32();
    break;
  case 3:
    value = os.ReadInt64();
    break;
  case 4:
    recoverPvp = os.ReadBoolean();
    break;
  }
  }
}
}
}
