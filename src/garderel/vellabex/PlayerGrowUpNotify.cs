/*
 * Carries a NotifyAction and a list of integers in dones. The list goes out as tag 2, then a
 * count, then each Int32.
 */
using System;
namespace garderel.vellabex
{
public class PlayerGrowUpNotify : Util.ISerializable
{
private NotifyAction _act;
public NotifyAction act    {
   get{ return _act; }
   set{ _act=value; }
}
private global::System.Collections.Generic.List<int> _dones = new global::System.Collections.Generic.List<int>();
public global::System.Collections.Generic.List<int> dones {
   get { return _dones; }
}
public void Write(Util.IStream os){
  os.WriteInt32(1);
  os.WriteInt32((int)act);
  os.WriteInt32(2);
  os.WriteInt32(dones.Count);
  for(int i=0; i<dones.Count; i++)
  {
  os.WriteInt32(dones[i]);
  }
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  int k;
  while((k = os.ReadInt32()) > 0)
  {
  switch(k) {
  case 1:
    act = (NotifyAction)os.ReadInt32();
    break;
  case 2:
    {
      int cnt = os.ReadInt32();
      for(int i=0; i<cnt; i++)
      {
        // Values are appended to the existing list, so a reused object keeps its earlier entries;
        // a count of 0 adds none.
        dones.Add(os.ReadInt32());
      }
    }
    break;
  }
  }
}
}
}
