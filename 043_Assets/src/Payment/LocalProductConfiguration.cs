/*
 * A ScriptableObject asset that stores a serialized list of product ids and purchase types and
 * turns them into Unity IAP ProductDefinition objects each time Products is read. SetProducts
 * swaps in a new array holding the caller's entries, and LoadAllProductConfigurations finds every
 * such asset under the project's Resources folders.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Payment
{
    public class LocalProductConfiguration : ScriptableObject
    {
        [Serializable]
        public class ProductConfig
        {
            public string id = "";
            public ProductType type = ProductType.NonConsumable;
        }

        [SerializeField]
        private ProductConfig[] products = null;
        public ProductDefinition[] Products
        {
            get
            {
                // When no list was ever assigned, the getter returns an empty array instead of
                // null.
                if (products == null)
                {
                    return new ProductDefinition[0];
                }
                ProductDefinition[] def = new ProductDefinition[products.Length];
                for (int i = 0; i < products.Length; i++)
                {
                    // The id serves as both the generic and store-specific id, and a new array is
                    // built on every read.
                    def[i] = new ProductDefinition(products[i].id, products[i].id, products[i].type);
                }
                return def;
            }
        }

        public void SetProducts(ProductConfig[] products)
        {
            if (products == null)
            {
                this.products = null;
            }
            else
            {
                // The stored array is new, but it holds the caller's ProductConfig objects, so
                // edits to those entries still show here.
                this.products = new ProductConfig[products.Length];
                Array.Copy(products, this.products, products.Length);
            }
        }

        public static LocalProductConfiguration[] LoadAllProductConfigurations()
        {
            // An empty path searches all Resources folders.
            return Resources.LoadAll<LocalProductConfiguration>("");
        }
    }
}
