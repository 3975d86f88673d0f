/*
 * Sends a single 64-bit mail id as tag 1 and its value, then the closing tag 0, and Read takes
 * them back in that form.
 */
namespace garderel.vellabex
{
public class MailGetAttachmentRequest : Util.ISerializable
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
