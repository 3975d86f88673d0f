/*
 * Wraps one byte array under tag 1, closed by tag 0. Read leaves data unchanged if tag 1 never
 * arrives.
 */
namespace garderel.vellabex
{
public class ArchiveNotify : Util.ISerializable
{
private byte[] _data;
public byte[] data    {
   get{ return _data; }
   set{ _data=value; }
}
public void Write(Util.IStream os){
  os.WriteInt32(1);
  os.WriteBytes(data);
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  int k;
  while((k = os.ReadInt32()) > 0)
  {
    switch(k)
    {
    case 1:
      data = os.ReadBytes();
      break;
    }
  }
}
}
}
