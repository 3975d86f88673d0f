/*
 * Pairs a 64-bit millisecond time value with a byte array, written as tag 1 then tag 2 and closed
 * by tag 0.
 */
namespace garderel.vellabex
{
public class ArchiveRequest : Util.ISerializable
{
private long _utcMs;
public long utcMs    {
   get{ return _utcMs; }
   set{ _utcMs=value; }
}
private byte[] _data;
public byte[] data    {
   get{ return _data; }
   set{ _data=value; }
}
public void Write(Util.IStream os){
  os.WriteInt32(1);
  os.WriteInt64(utcMs);
  os.WriteInt32(2);
  os.WriteBytes(data);
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  int k;
  // Any tag of zero or below ends reading, and fields whose tags are absent keep their values.
  while((k = os.ReadInt32()) > 0)
  {
  switch(k) {
  case 1:
    utcMs = os.ReadInt64();
    break;
  case 2:
    data = os.ReadBytes();
    break;
  }
  }
}
}
}
