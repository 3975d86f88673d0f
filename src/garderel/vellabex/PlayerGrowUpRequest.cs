/*
 * Sends a single integer idx under tag 1, then tag 0. Read restores idx only when tag 1 is in the
 * stream.
 */
namespace garderel.vellabex
{
public class PlayerGrowUpRequest : Util.ISerializable
{
private int _idx;
public int idx    {
   get{ return _idx; }
   set{ _idx=value; }
}
public void Write(Util.IStream os){
  os.WriteInt32(1);
  os.WriteInt32(idx);
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  int k;
  while((k = os.ReadInt32()) > 0)
  {
    switch(k)
    {
    case 1:
      idx = os.ReadInt32();
      break;
    }
  }
}
}
}
