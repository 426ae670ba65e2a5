namespace BrataRen.Framework.Services.Store
{
    /// <summary>
    /// One request to the store, run by the provider's queue and destroyed when it completes.
    /// </summary>
    public interface IStoreRequest
    {
        void Execute();
        void Destroy();
    }
}
