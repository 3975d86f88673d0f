/*
 * Returns an integer result under tag 1 and a name string under tag 2, closed by tag 0. Read fills
 * only the fields whose tags appear.
 */
namespace garderel.vellabex
{
public class PlayerCreateResponse : Util.ISerializable
{
private int _ret;
public int ret    {
   get{ return _ret; }
   set{ _ret=value; }
}
private string _name;
public string name    {
   get{ return _name; }
   set{ _name=value; }
}
public void Write(Util.IStream os){
  os.WriteInt32(1);
  os.WriteInt32(ret);
  os.WriteInt32(2);
  os.WriteString(name);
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
    name = os.ReadString();
    break;
  }
  }
}
}
}
