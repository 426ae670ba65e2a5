namespace BrataRen.Framework.Services.Database
{
    /// <summary>
    /// A data store that can be written; with save set, the value is persisted at once.
    /// </summary>
    public interface IWDataStore
    {
        void SetString(string key, string value, bool save);
    }
}
