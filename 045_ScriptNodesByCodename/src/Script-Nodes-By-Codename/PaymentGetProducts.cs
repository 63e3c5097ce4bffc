using CalmScript;
using Payment;

namespace Payment.ScriptingNodes
{
    class PaymentGetProducts : ScriptAction
    {
        /// <summary>
        /// Configured products provided by the payment plugin.
        /// </summary>
        public OutputPort<string[]> productsPort = new OutputPort<string[]>();
        /// <summary>
        /// Gets the configured products provided by the payment plugin.
        /// </summary>
        protected override void OnExecuted()
        {
            var payment = Payment.Instance;
            if (payment != null)
            {
                string[] products = payment.GetProducts();
                productsPort.Value = products;
            }
            else
                LogError("payment not available");


            this.SetAsDone();
        }
    }
}
