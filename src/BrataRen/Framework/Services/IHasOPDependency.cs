namespace BrataRen.Framework.Services
{
    /// <summary>
    /// A provider that works on top of another one, handed in before it starts.
    /// </summary>
    public interface IHasOPDependency<T>
    {
        void RegisterProvider(T provider);
    }
}
