/*
 * Lifecycle calls that a service provider implements.
 */
namespace BrataRen.Framework.Services
{
    public interface IProvider
    {
        void Awake();
        void Start();
        void Destroy();
    }
}
