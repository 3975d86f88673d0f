/*
 * IDbt is what DB drives on each registered table; IV<T> exposes a row's key, as DB.Meta does.
 */
namespace garderel.archive
{
    public interface IDbt
    {
        void Initialize(SQLite.SQLiteConnection db);
        void UnInitialize();
        void DelteAll();
    }

    public interface IV<T>
    {
        T key
        {
            get;
        }
    }
}
