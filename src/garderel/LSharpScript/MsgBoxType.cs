/*
 * Two message box button sets: Mbt_OkCancel is 0 and the default, Mbt_Ok is 1.
 */
namespace garderel.LSharpScript
{
    public enum MsgBoxType
    {
        Mbt_OkCancel = 0,
        Mbt_Ok = 1,
    }
}
