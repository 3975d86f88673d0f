/*
 * Sends a list of ProtoAssetMetaInfo entries under tag 1 and an optional single entry under tag 2,
 * then tag 0.
 */
using System;
namespace garderel.vellabex
{
public class VersionCheckRequest : Util.ISerializable
{
private global::System.Collections.Generic.List<ProtoAssetMetaInfo> _cfgs = new global::System.Collections.Generic.List<ProtoAssetMetaInfo>();
public global::System.Collections.Generic.List<ProtoAssetMetaInfo> cfgs {
   get { return _cfgs; }
}
private ProtoAssetMetaInfo _knowledge;
public ProtoAssetMetaInfo knowledge    {
   get{ return _knowledge; }
   set{ _knowledge=value; }
}
public void Write(Util.IStream os){
  os.WriteInt32(1);
  os.WriteInt32(cfgs.Count);
  for(int i=0; i<cfgs.Count; i++)
  {
    cfgs[i].Write(os);
  }
  // Tag 2 is written only when knowledge is set. When knowledge is null the tag is left out, and
  // the reader keeps its own value.
  if(knowledge != null)
  {
  os.WriteInt32(2);
    knowledge.Write(os);
  }
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  int k;
  while((k = os.ReadInt32()) > 0)
  {
  switch(k) {
  case 1:
    {
      int cnt = os.ReadInt32();
      for(int i=0; i<cnt; i++)
      {
        ProtoAssetMetaInfo v = new ProtoAssetMetaInfo();
        v.Read(os);
        cfgs.Add(v);
      }
    }
    break;
  case 2:
    // An existing knowledge object is reused and read into; a new one is created only when the
    // field is null.
    if(knowledge == null)
    {
      knowledge = new ProtoAssetMetaInfo();
    }
    knowledge.Read(os);
    break;
  }
  }
}
}
}
