/*
 * Names the storage kinds that WareboxFactory.Connect parses from a string; only Ld builds a
 * store.
 */
namespace DataOperations.Enumerables
{
    public enum eConnectionType
    {
        Db,
        Ld
    }
}
