using CalmScript;
using Payment;

namespace Payment.ScriptingNodes
{
    class PaymentIsReady : ScriptAction
    {
        /// <summary>
        /// Returns if payment plugin is ready to be used.
        /// </summary>
        public OutputPort<bool> paymentReady = new OutputPort<bool>();

        /// <summary>
        /// Returns if payment plugin is available on the device.
        /// </summary>
        public OutputPort<bool> paymentAvailable = new OutputPort<bool>();

        /// <summary>
        /// Returns if store is available and ready to do payment operations.
        /// </summary>
        public OutputPort<bool> storeAvailable = new OutputPort<bool>();
        /// <summary>
        /// Returns if payment plugin is ready to be used.
        /// </summary>
        protected override void OnExecuted()
        {
            var payment = Payment.Instance;
            paymentReady.Value = payment != null && payment.IsReady;
            paymentAvailable.Value = payment != null && !payment.IsError;
            storeAvailable.Value = payment != null && payment.StoreReady;

            this.SetAsDone();
        }
    }
}
