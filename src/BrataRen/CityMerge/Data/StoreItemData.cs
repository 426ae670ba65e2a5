namespace BrataRen.CityMerge.Data
{
    public class StoreItemData
    {
        /// <summary>
        /// The store's product ID.
        /// </summary>
        public string id;
    }
}
