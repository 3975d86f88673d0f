/*
 * Carries one 64-bit mail id under tag 1, closed by tag 0. Read keeps id unchanged if tag 1 is
 * missing.
 */
namespace garderel.vellabex
{
public class MailRemoveNotify : Util.ISerializable
{
private long _id;
public long id    {
   get{ return _id; }
   set{ _id=value; }
}
public void Write(Util.IStream os){
  os.WriteInt32(1);
  os.WriteInt64(id);
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  int k;
  while((k = os.ReadInt32()) > 0)
  {
    switch(k)
    {
    case 1:
      id = os.ReadInt64();
      break;
    }
  }
}
}
}
