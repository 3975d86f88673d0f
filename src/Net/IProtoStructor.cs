/*
 * Describes a protocol type by its numeric id and maximum size, and gives a hook to tear down one
 * of its objects.
 */
namespace Net
{
    internal interface IProtoStructor
    {
        int PId { get; }

        int MaxSize { get; }

        void Destructor(object t);
    }
}
