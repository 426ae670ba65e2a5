using BrataRen.Framework.UI;
using UnityEngine.UI;

namespace BrataRen.CityMerge.UI.Views
{
    /// <summary>
    /// The shop panel, with the free gift box's claim button and its countdown button.
    /// </summary>
    public class ShopPanelView : UIView
    {
        public Button mysteryBoxButton;
        public Button mysteryBoxCountDownButton;
    }
}
