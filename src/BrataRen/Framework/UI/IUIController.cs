namespace BrataRen.Framework.UI
{
    /// <summary>
    /// Told by the navigation controller when the view it is registered for appears or disappears.
    /// </summary>
    public interface IUIController
    {
        void OnViewAppear();
        void OnViewDisappear();
    }
}
