using CalmScript;
using Payment;

namespace Payment.ScriptingNodes
{
    class PaymentGetProductInformation : ScriptAction
    {
        /// <summary>
        /// Product unique identifier port.
        /// </summary>
        public InputPort<string> productIdPort = new InputPort<string>();

        /// <summary>
        /// Product title port.
        /// </summary>
        public OutputPort<string> productTitlePort = new OutputPort<string>();

        /// <summary>
        /// Product description port.
        /// </summary>
        public OutputPort<string> productDescriptionPort = new OutputPort<string>();

        /// <summary>
        /// Product localized price string port.
        /// </summary>
        public OutputPort<string> productPricePort = new OutputPort<string>();

        /// <summary>
        /// Is product purchased port.
        /// </summary>
        public OutputPort<bool> productStatusPort = new OutputPort<bool>();

        /// <summary>
        /// Is product is available for purchase.
        /// </summary>
        public OutputPort<bool> productAvailableForPurchasePort = new OutputPort<bool>();

        /// <summary>
        /// Called when this scripting node has been executed.
        /// </summary>
        protected override void OnExecuted()
        {
            var payment = Payment.Instance;
            if (payment != null)
            {
                string productId = productIdPort.GetValue();
                productTitlePort.Value = payment.GetProductTitle(productId);
                productDescriptionPort.Value = payment.GetProductDescription(productId);
                productPricePort.Value = payment.GetProductPrice(productId);
                productStatusPort.Value = payment.IsProductPurchased(productId);
                productAvailableForPurchasePort.Value = payment.IsProductAvailableForPurchase(productId);
            }
            else
                LogError("payment not available");

            this.SetAsDone();
        }
    }
}
