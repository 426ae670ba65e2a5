/*
 * Signature of the event fired after a confirmed purchase, with the bought item.
 */
using BrataRen.CityMerge.Data;

namespace BrataRen.Framework.Services.Store
{
    public delegate void OnPurchaseProductHandler(StoreItemData item);
}
