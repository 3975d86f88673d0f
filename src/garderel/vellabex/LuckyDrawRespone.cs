/*
 * Returns a result code plus two ProtoDrop lists, dps under tag 2 and extras under tag 3. Each
 * list is written as a count followed by that many drops, each of which writes itself.
 */
using System;
namespace garderel.vellabex
{
public class LuckyDrawRespone : Util.ISerializable
{
private int _ret;
public int ret    {
   get{ return _ret; }
   set{ _ret=value; }
}
private global::System.Collections.Generic.List<ProtoDrop> _dps = new global::System.Collections.Generic.List<ProtoDrop>();
public global::System.Collections.Generic.List<ProtoDrop> dps {
   get { return _dps; }
}
/// <summary>
/// Like dps, extras has no setter and is filled in place. Read appends to whatever both lists
/// already hold.
/// </summary>
private global::System.Collections.Generic.List<ProtoDrop> _extras = new global::System.Collections.Generic.List<ProtoDrop>();
public global::System.Collections.Generic.List<ProtoDrop> extras {
   get { return _extras; }
}
public void Write(Util.IStream os){
  os.WriteInt32(1);
  os.WriteInt32(ret);
  os.WriteInt32(2);
  os.WriteInt32(dps.Count);
  for(int i=0; i<dps.Count; i++)
  {
    dps[i].Write(os);
  }
  os.WriteInt32(3);
  os.WriteInt32(extras.Count);
  for(int i=0; i<extras.Count; i++)
  {
    extras[i].Write(os);
  }
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  int k;
  while((k = os.ReadInt32()) > 0)
  {
  switch(k) {
  case 1:
    ret = os.ReadInt32();
    break;
  case 2:
    {
      int cnt = os.ReadInt32();
      for(int i=0; i<cnt; i++)
      {
        ProtoDrop v = new ProtoDrop();
        v.Read(os);
        dps.Add(v);
      }
    }
    break;
  case 3:
    {
      // A separate count is read for tag 3, so an empty extras list costs only the tag and a zero
      // count.
      int cnt = os.ReadInt32();
      for(int i=0; i<cnt; i++)
      {
        ProtoDrop v = new ProtoDrop();
        v.Read(os);
        extras.Add(v);
      }
    }
    break;
  }
  }
}
}
}
