/*
 * Database contract with transactions, per-type tables and keyed rows; Find and GetAll need types
 * with parameterless constructors, and the deletes return counts.
 */
namespace Util
{
    public interface IDbServer
    {
        void BeginTransaction();
        void Commit();
        void Rollback();
        int CreateTable(System.Type type);
        V Find<V>(object key) where V : new();
        System.Collections.Generic.IList<V> GetAll<V>() where V : new();
        void Insert(object value);
        void InsertOrReplace(object value);
        bool Update(object value);
        int Delete<V>(object key);
        int DeleteAll<V>();
        void Close();
    }
}
