/*
 * Holds an integer counter under tag 1 and a boolean free flag under tag 2. Each is written as its
 * tag and then its value, and the record ends with tag 0.
 */
namespace garderel.vellabex
{
public class LuckyDrawNotify : Util.ISerializable
{
private int _counter;
public int counter    {
   get{ return _counter; }
   set{ _counter=value; }
}
private bool _free;
public bool free    {
   get{ return _free; }
   set{ _free=value; }
}
public void Write(Util.IStream os){
  os.WriteInt32(1);
  os.WriteInt32(counter);
  os.WriteInt32(2);
  os.WriteBoolean(free);
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  int k;
  while((k = os.ReadInt32()) > 0)
  {
  switch(k) {
  case 1:
    counter = os.ReadInt32();
    break;
  case 2:
    free = os.ReadBoolean();
    break;
  }
  }
}
}
}
