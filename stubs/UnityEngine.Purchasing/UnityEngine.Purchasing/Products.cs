// Stand-in for Unity IAP's products: their definitions, the store's listing of them and the receipt a product holds.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable = 0,
        NonConsumable = 1,
        Subscription = 2
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string title, string description, string priceString)
        {
            localizedTitle = title;
            localizedDescription = description;
            localizedPriceString = priceString;
        }

        public string localizedTitle { get; private set; }
        public string localizedDescription { get; private set; }
        public string localizedPriceString { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata, bool availableToPurchase)
        {
            this.definition = definition;
            this.metadata = metadata;
            this.availableToPurchase = availableToPurchase;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
    }

    /// <summary>
    /// Unity's ProductCollection can also find a product by its store-specific id. Here a product
    /// is found only by its id, through WithID, taking the first match.
    /// </summary>
    public class ProductCollection
    {
        readonly Product[] products;

        internal ProductCollection(IEnumerable<Product> products)
        {
            this.products = products.ToArray();
        }

        public Product[] all { get { return products; } }

        public Product WithID(string id)
        {
            return products.FirstOrDefault(p => p.definition.id == id);
        }
    }

    /// <summary>A product's identifiers in the stores, by store name.</summary>
    public class IDs
    {
        internal readonly Dictionary<string, string> byStore = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores) byStore[store] = id;
        }
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }
}
