/*
 * Carries a NotifyAction and a list of finish ids. The list is written as tag 2, then a count,
 * then that many Int32 values.
 */
using System;
namespace garderel.vellabex
{
public class GuideNotify : Util.ISerializable
{
private NotifyAction _act;
public NotifyAction act    {
   get{ return _act; }
   set{ _act=value; }
}
/// <summary>
/// The list has no setter, so callers fill it in place.
/// </summary>
private global::System.Collections.Generic.List<int> _finishIds = new global::System.Collections.Generic.List<int>();
public global::System.Collections.Generic.List<int> finishIds {
   get { return _finishIds; }
}
public void Write(Util.IStream os){
  os.WriteInt32(1);
  os.WriteInt32((int)act);
  os.WriteInt32(2);
  os.WriteInt32(finishIds.Count);
  for(int i=0; i<finishIds.Count; i++)
  {
  os.WriteInt32(finishIds[i]);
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
        // Read appends without clearing the list, and a count of zero or below adds nothing.
        finishIds.Add(os.ReadInt32());
      }
    }
    break;
  }
  }
}
}
}
