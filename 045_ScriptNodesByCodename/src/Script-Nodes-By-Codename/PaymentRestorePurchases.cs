using CalmScript;
using Payment;

namespace Payment.ScriptingNodes
{
    class PaymentRestorePurchases : ScriptAction
    {
        /// <summary>
        /// Called when this scripting node has been executed.
        /// </summary>
        protected override void OnExecuted()
        {
            var payment = Payment.Instance;
            if (payment != null)
            {
                payment.Restore();
            }
            else
                LogError("payment not available");

            this.SetAsDone();
        }
    }
}
