/*
 * Returns a result code and a ProtoDrop list. The list is a count under tag 2, followed by each
 * drop's own serialized form.
 */
using System;
namespace garderel.vellabex
{
public class PlayerGrowUpResponse : Util.ISerializable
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
        // Each entry gets a new ProtoDrop filled by its own Read. That Read must consume exactly
        // what ProtoDrop.Write produced, or the following tags are read from the wrong place.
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
