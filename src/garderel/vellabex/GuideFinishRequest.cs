/*
 * Sends one integer finish id under tag 1, followed by the closing tag 0. Read fills finishId only
 * when tag 1 is present.
 */
namespace garderel.vellabex
{
public class GuideFinishRequest : Util.ISerializable
{
private int _finishId;
public int finishId    {
   get{ return _finishId; }
   set{ _finishId=value; }
}
public void Write(Util.IStream os){
  os.WriteInt32(1);
  os.WriteInt32(finishId);
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  int k;
  while((k = os.ReadInt32()) > 0)
  {
    switch(k)
    {
    case 1:
      finishId = os.ReadInt32();
      break;
    }
  }
}
}
}
