/*
 * A read-only store of strings by key; DataProvider implements it.
 */
namespace BrataRen.Framework.Services.Database
{
    public interface IDataStore
    {
        bool HasKey(string key);
        string GetString(string key, string defaultValue);
    }
}
