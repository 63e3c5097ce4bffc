/*
 * Bridges payment events onto a named message channel. Each event that Payment raises is broadcast
 * by name on the payment channel, and for purchase success and failure it is also delivered to
 * OnPurchaseFinished subscribers. Incoming channel messages from other users are turned back into
 * PaymentEvents, by name or by number, and passed to RecvEvent.
 */
using System;
using GaldeVio;
using UnityEngine;

namespace Payment
{
    [CommunicationInitializer]
    class PaymentCommunicator : IComChannelListener
    {
        public event Payment.PurchaseFinished OnPurchaseFinished
        {
            add { onPurchaseFinished += value; }
            remove { onPurchaseFinished -= value; }
        }

        private Payment payment = null;
        private ComUser paymentUser = null;
        private ComChannel paymentChannel = null;
        private Payment.PurchaseFinished onPurchaseFinished = null;

        public PaymentCommunicator(Payment payment)
        {
            this.payment = payment;

            // The user and the channel are looked up by fixed names, so every listener on the
            // payment channel sees the broadcasts.
            this.paymentUser = Communicator.RegisterUser("module.payment.user", this);
            this.paymentChannel = Communicator.FindOrCreateChannel("module.payment.channel");

            bool success = Communicator.ListenToChannel(paymentUser, paymentChannel);
        }


        // IComChannelListener
        void IComChannelListener.OnComMessageReceived(ComChannel channel, ComUser sender, string messageName, object[] args)
        {
            if (channel != this.paymentChannel)
                return;

            if (sender == this.paymentUser)
                return; // we sent it, drop this message

            PaymentEvents eventID = PaymentEvents.Unknown;
            try {
                // Enum.Parse throws for names that are not PaymentEvents members, and that is how
                // unknown messages are rejected.
                eventID = (PaymentEvents)Enum.Parse(typeof(PaymentEvents), messageName);
            } catch (Exception) {
                Debug.LogErrorFormat("Unknown message received: {0}", messageName);
                return;
            }

            RecvEvent(eventID, args);
        }
        void IComChannelListener.OnComMessageReceived(ComChannel channel, ComUser sender, int messageID, object[] args)
        {
            if (channel != this.paymentChannel)
                return;

            if (sender == this.paymentUser)
                return; // we sent it, drop this message

            PaymentEvents eventID = PaymentEvents.Unknown;
            // Integer messages are accepted only when they match a defined PaymentEvents value.
            if(Enum.IsDefined(typeof(PaymentEvents), messageID))
            {
                eventID = (PaymentEvents)messageID;
            }
            else
            {
                Debug.LogErrorFormat("Unknown message received: {0}", messageID);
                return;
            }

            RecvEvent(eventID, args);
        }
        // !IComChannelListener

        public void SendEvent(PaymentEvents eventID, params object[] args)
        {
            // Callbacks fire before the broadcast and only for PurchaseSuccessful and
            // PurchaseFailed. The first argument is the product ID and the second is the error;
            // each is cast to string and defaults to empty. For example, SendEvent(PurchaseFailed,
            // "gems", "InvalidReceipt") calls subscribers with (false, "gems", "InvalidReceipt").
            if(onPurchaseFinished != null)
            {
                string arg0 = args != null && args.Length > 0 ? (string)args[0] : String.Empty;
                string arg1 = args != null && args.Length > 1 ? (string)args[1] : String.Empty;

                if (eventID == PaymentEvents.PurchaseSuccessful)
                {
                    onPurchaseFinished(true, arg0, String.Empty);
                }
                else if (eventID == PaymentEvents.PurchaseFailed)
                {
                    onPurchaseFinished(false, arg0, arg1);
                }
            }

            // The broadcast carries the enum name, which is the form the string overload of
            // OnComMessageReceived parses.
            string messageName = eventID.ToString();
            paymentChannel.Broadcast(paymentUser, messageName, args);
        }

        private void RecvEvent(PaymentEvents eventID, object[] args)
        {
        }
    }

}
