using System.Collections.Generic;

namespace BrataRen.CityMerge.Data
{
    /// <summary>
    /// The shop catalogue, as in Resources/Data/shop_data.json.
    /// </summary>
    public class StoreData
    {
        public List<StoreItemData> root;
    }
}
