/*
 * Mutable record for one store product. Id and type are fixed at construction, while the price
 * text, price and state are filled in from store replies and cleared by Reset.
 */
namespace ralnoBex.InAppPurchases
{
    public class uxIapProduct
    {
        public readonly string          Id;
        public readonly uxIapProductType ProductType;

        public string FormattedPrice;
        public float  Price;

        public uxIapProductState State;
        
        public uxIapProduct( string id, uxIapProductType productType )
        {
            this.Id = id;
            this.ProductType = productType;
        }

        public void Reset()
        {
            this.FormattedPrice = null;
            this.Price = 0.0f;
            // Stays OutOfDate until a product-details reply sets it to Updated.
            this.State = uxIapProductState.OutOfDate;
        }

        public override string ToString()
        {
            return string.Format( "uxIapProduct: Id = {0} ({3}), FormattedPrice = {1}, Price = {2}", Id, FormattedPrice, Price, ProductType.ToString() );
        }
    }
}
