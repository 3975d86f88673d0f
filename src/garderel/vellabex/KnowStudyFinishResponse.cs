/*
 * Returns a result code and a list of ProtoDrop entries. The count goes under tag 2, and then each
 * drop writes or reads its own fields in turn.
 */
using System;
namespace garderel.vellabex
{
public class KnowStudyFinishResponse : Util.ISerializable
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
public void Write(Util.IStream os){
  os.WriteInt32(1);
  os.WriteInt32(ret);
  os.WriteInt32(2);
  os.WriteInt32(dps.Count);
  for(int i=0; i<dps.Count; i++)
  {
    dps[i].Write(os);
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
        // A new ProtoDrop is made for each entry and filled by its own Read before it is appended.
        // dps is not cleared first, so a reused object keeps its earlier drops.
        ProtoDrop v = new ProtoDrop();
        v.Read(os);
        dps.Add(v);
      }
    }
    break;
  }
  }
}
}
}
