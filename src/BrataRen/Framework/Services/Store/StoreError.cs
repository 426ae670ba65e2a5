namespace BrataRen.Framework.Services.Store
{
    /// <summary>
    /// Why the store turned a request down, in the store's words.
    /// </summary>
    public class StoreError
    {
        public readonly string message;

        public StoreError(string message)
        {
            this.message = message;
        }
    }
}
