/*
 * Returns an integer result and two booleans, cfgNeedUp and knowledgeNeedUp, under tags 1, 2 and
 * 3, with tag 0 closing the record.
 */
namespace garderel.vellabex
{
public class VersionCheckResponse : Util.ISerializable
{
private int _ret;
public int ret    {
   get{ return _ret; }
   set{ _ret=value; }
}
private bool _cfgNeedUp;
public bool cfgNeedUp    {
   get{ return _cfgNeedUp; }
   set{ _cfgNeedUp=value; }
}
private bool _knowledgeNeedUp;
public bool knowledgeNeedUp    {
   get{ return _knowledgeNeedUp; }
   set{ _knowledgeNeedUp=value; }
}
public void Write(Util.IStream os){
  os.WriteInt32(1);
  os.WriteInt32(ret);
  os.WriteInt32(2);
  os.WriteBoolean(cfgNeedUp);
  os.WriteInt32(3);
  os.WriteBoolean(knowledgeNeedUp);
  os.WriteInt32(0);
}
public void Read(Util.IStream os){
  int k;
  // Tags may arrive in any order. A flag whose tag is missing keeps its earlier value, which is
  // false on a new object.
  while((k = os.ReadInt32()) > 0)
  {
  switch(k) {
  case 1:
    ret = os.ReadInt32();
    break;
  case 2:
    cfgNeedUp = os.ReadBoolean();
    break;
  case 3:
    knowledgeNeedUp = os.ReadBoolean();
    break;
  }
  }
}
}
}
