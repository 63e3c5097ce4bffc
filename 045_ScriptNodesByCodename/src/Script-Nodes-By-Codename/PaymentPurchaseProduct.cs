using CalmScript;
using Payment;

namespace Payment.ScriptingNodes
{
    class PaymentPurchaseProduct : ScriptAction
    {
        /// <summary>
        /// Product unique identifier port.
        /// </summary>
        public InputPort<string> productIdPort = new InputPort<string>();
        
        /// <summary>
        /// Called when this scripting node has been executed.
        /// </summary>
        protected override void OnExecuted()
        {
            var payment = Payment.Instance;
            if (payment != null)
            {
                string productId = productIdPort.GetValue();
                payment.Purchase(productId);
            }
            else
                LogError("payment not available");

            this.SetAsDone();
        }
    }
}
