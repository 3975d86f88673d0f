/*
 * Sends one 64-bit mail id under tag 1, followed by tag 0, and Read restores it from the same tag.
 */
namespace garderel.vellabex
{
public class MailOpenRequest : Util.ISerializable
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
