/*
 * Holds a single integer result under tag 1. Read keeps the previous ret when the stream holds
 * only the closing tag 0.
 */
namespace garderel.vellabex
{
public class ArchiveResponse : Util.ISerializable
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
