/*
 * Two enums: a two-value product state and a three-value product type.
 */
namespace ralnoBex.InAppPurchases
{
    public enum uxIapProductState
    {
        OutOfDate,
        Updated
    }

    public enum uxIapProductType
    {
        /// <summary>
        /// Value 0, so default-initialized fields of this type read Undefined.
        /// </summary>
        Undefined,
        Consumable,
        NotConsumable
    }
}
