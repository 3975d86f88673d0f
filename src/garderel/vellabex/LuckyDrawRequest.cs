/*
 * Sends two integers, type under tag 1 and countType under tag 2, followed by tag 0. Read sets
 * only the fields whose tags appear in the stream.
 */
namespace garderel.vellabex
{
public class LuckyDrawRequest : Util.ISerializable
{
private int _type;
public int type    {
   get{ return _type; }
   set{ _type=value; }
}
private int _countType;
public int countType    {
   get{ return _countType; }
   set{ _countType=value; }
}
public void Write(Util.IStream os){
  os.WriteInt32(1);
  os.WriteInt32(type);
  os.WriteInt32(2);
  os.WriteInt32(countType);
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  int k;
  while((k = os.ReadInt32()) > 0)
  {
  switch(k) {
  case 1:
    type = os.ReadInt32();
    break;
  case 2:
    countType = os.ReadInt32();
    break;
  }
  }
}
}
}
