/*
 * Holds one integer result under tag 1, ended by tag 0. Read stops at the first tag of zero or
 * below.
 */
namespace garderel.vellabex
{
public class MailOpenResponse : Util.ISerializable
{
private int _ret;
public int ret    {
   get{ return _ret; }
   set{ _ret=value; }
}
public void Write(Util.IStream os){
  os.WriteInt32(1);
  os.WriteInt32(ret);
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  int k;
  while((k = os.ReadInt32()) > 0)
  {
    switch(k)
    {
    case 1:
      ret = os.ReadInt32();
      break;
    }
  }
}
}
}
