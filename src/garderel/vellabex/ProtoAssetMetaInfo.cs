/*
 * Carries no field: its body is only the closing 0 tag.
 */
using System;
namespace garderel.vellabex
{
public class ProtoAssetMetaInfo : Util.ISerializable
{
public void Write(Util.IStream os){
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  while(os.ReadInt32() > 0)
  {
  }
}
}
}
