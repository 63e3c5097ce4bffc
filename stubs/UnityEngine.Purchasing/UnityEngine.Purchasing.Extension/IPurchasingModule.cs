// Stand-in for Unity IAP's purchasing module: what ConfigurationBuilder.Instance takes. The one module here is the
// stand-in store (StandardPurchasingModule).
namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule
    {
    }
}
