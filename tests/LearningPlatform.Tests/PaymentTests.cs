/*
 * Exercises the payment module through the Payment singleton, here aliased Store. Each test calls
 * Start, which goes through NewStore to drop the previous instance, reset StandInStore and boot
 * afresh, then waits frames until the store is ready. The tests then drive purchases, restores,
 * receipt reads and scripting nodes. They check the outcomes that OnPurchaseFinished appends to
 * finished and the messages BusRecorder catches on the payment channel. Frames pumps Engine.Frame
 * with short sleeps so the receipt validator's thread can answer between frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using BackendAPI;
using CalmScript;
using GaldeVio;
using Payment;
using Payment.ScriptingNodes;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using Store = Payment.Payment;

namespace LearningPlatform.Tests
{
    /// <summary>
    /// Tests in the same xUnit collection run one after another, which these need because they
    /// share Store.Instance, PlayerPrefs, the environment and the engine.
    /// </summary>
    [Collection("Engine")]
    public class PaymentTests : IDisposable
    {
        const string Subscription = "subscription.standard.month";
        const string Course = "course.101";

        /// <summary>
        /// Every purchase outcome reported since Start, in order; it is locked on itself both where
        /// the handler appends and where tests poll it.
        /// </summary>
        readonly List<(bool successful, string product, string error)> finished = new List<(bool, string, string)>();
        readonly BusRecorder bus;

        public PaymentTests()
        {
            // Deleting the three cached keys makes each test begin with no saved receipts, store
            // data or configuration; the receipt test relies on writing these within one test
            // only.
            foreach (string cache in new[] { "payment.receipts", "payment.storespecific", "payment.config" }) PlayerPrefs.DeleteKey(cache);
            // Whatever arrives on the payment channel is read later through BusMessages.
            bus = new BusRecorder("test.payment.listener", "module.payment.channel");
        }

        public void Dispose()
        {
            bus.Dispose();
            if (Store.Instance != null) Boot.Get<ReceiptValidator>(Store.Instance, "receiptValidator").StopAndJoin(); // as the app does when it quits
            // Cleared after each test so no later test inherits the platform or a signed-in
            // session.
            Environment.SetEnvironmentVariable("UNITY_PLATFORM", null);
            Session.DefaultSession = null;
        }

        /// <summary>
        /// A player started anew over a store as new: the last Payment is let go of (its validator stopped, its bus
        /// user gone), and the app's start creates its Payment and initializes the store; runs until it is ready.
        /// </summary>
        Store Start(Action create = null)
        {
            NewStore(create);
            // The handler is attached only after the store is ready, so it sees outcomes of the
            // test's own calls. A second Start attaches a fresh handler to the new instance,
            // feeding the same list.
            Store.Instance.OnPurchaseFinished += (successful, product, error) => { lock (finished) finished.Add((successful, product, error)); };
            return Store.Instance;
        }

        internal static Store NewStore(Action create = null)
        {
            Store last = Store.Instance;
            // The old validator thread is stopped and joined before its Payment is dropped, so it
            // cannot answer into the next test.
            if (last != null) Boot.Get<ReceiptValidator>(last, "receiptValidator").StopAndJoin();
            // Nulls the private static instance field so the boot below creates a new Payment
            // instead of reusing the old one.
            typeof(Store).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            ComUser user = Communicator.FindUserByName("module.payment.user");
            // Removes the old instance's bus user registered under this name before the new
            // Payment comes up.
            if (user != null) Communicator.UnregisterUser(user);
            StandInStore.Reset();
            Boot.Fresh();
            // create runs after StandInStore.Reset and before any frame, so a receipt granted
            // there is already in the store when it initializes.
            create?.Invoke();
            // With the default of 300 frames at 10 ms each, the store gets roughly three seconds
            // to become ready.
            Assert.True(Frames(() => Store.Instance != null && Store.Instance.StoreReady), "the store did not get ready");
            return Store.Instance;
        }

        /// <summary>
        /// Copies the messages to an array under the list's lock, so assertions work on a fixed
        /// snapshot.
        /// </summary>
        string[] BusMessages { get { lock (bus.Received) return bus.Received.Select(r => r.message.ToString()).ToArray(); } }

        /// <summary>Frames with time between them for the receipt validator's thread to answer, until the condition holds.</summary>
        static bool Frames(Func<bool> condition, int count = 300)
        {
            // The condition is checked before each frame, so nothing runs if it already holds.
            // Frames(() => false, 3) simply runs three frames of about 30 ms and returns false.
            for (int i = 0; i < count && !condition(); i++)
            {
                Engine.Frame();
                Thread.Sleep(10);
            }
            // A false result means the condition still failed after count frames.
            return condition();
        }

        /// <summary>A Google Play receipt of the product, as the store hands it out, unsigned (the app ships no key to check it with).</summary>
        static string Receipt(string productId, string orderId)
        {
            // The purchaseTime and purchaseState are fixed values, and the token is derived from
            // the order id, so two calls with the same id give identical receipts.
            string json = JsonSerializer.Serialize(new
            {
                orderId, packageName = Application.identifier, productId, purchaseTime = 1700000000000L, purchaseState = 0, purchaseToken = "token-" + orderId
            });
            // Each level is serialized to a string: the purchase JSON and its empty signature
            // become the Payload string inside the outer receipt with the store name and
            // transaction id.
            return JsonSerializer.Serialize(new { Store = "GooglePlay", TransactionID = orderId, Payload = JsonSerializer.Serialize(new { json, signature = "" }) });
        }

        [Fact]
        public void StartInitializesTheStoreFromTheProductConfigurationsAndListsTheProducts()
        {
            Store payment = Start();

            Assert.True(payment.IsReady && !payment.IsError);
            Assert.Contains("InitializeSuccessful", BusMessages);
            // Products come back in configuration order: the subscription first, then the course.
            Assert.Equal(new[] { Subscription, Course }, payment.GetProducts());
            Assert.Equal((ProductType.Subscription, ProductType.NonConsumable), (payment.GetProductType(Subscription), payment.GetProductType(Course)));
            // With no store metadata, the title reads as the product id, and the description and
            // price as empty strings.
            Assert.Equal((Course, "", ""), (payment.GetProductTitle(Course), payment.GetProductDescription(Course), payment.GetProductPrice(Course)));
            Assert.True(payment.IsProductAvailableForPurchase(Course));
            Assert.False(payment.IsProductAvailableForPurchase("course.999"));
            Assert.False(payment.IsProductPurchased(Course));
        }

        [Fact]
        public void PurchaseThroughTheBackendStartsThePaymentThenTheStoreDeclinesItAndRestoreFindsNothing()
        {
            using BackendServer.Server server = BackendStandIn.Start();
            Session session = BackendStandIn.Account(server, "buyer@example.com");
            Environment.SetEnvironmentVariable("UNITY_PLATFORM", "Android");
            Store payment = Start();

            // No account session: nothing is started.
            using (var log = new LogCapture())
            {
                // Without Session.DefaultSession, Purchase only logs, and the server records no
                // payment.
                PaymentBackend.Purchase(Subscription, SubscriptionType.Standard, 1);
                Assert.Contains("Can't purchase " + Subscription + ", no account session.", log.Texts());
            }
            Assert.Empty(server.State.Payments);

            Session.DefaultSession = session;
            PaymentBackend.Purchase(Subscription, SubscriptionType.Standard, 1);
            // Waits until exactly one outcome has been reported, i.e. the store's decline after
            // the backend started the payment.
            BackendStandIn.Until(() => { lock (finished) return finished.Count == 1; });
            Assert.Equal((false, Subscription, "PaymentDeclined"), finished[0]);
            BackendServer.Payment started = server.State.Payments.Values.Single();
            // The backend keeps the order as integers; SubscriptionType.Standard arrives as 1,
            // next to the period of 1.
            Assert.Equal(("started", 1, 1), (started.Status, (int)started.Order["subscriptionType"], (int)started.Order["subscriptionPeriod"]));
            Assert.Contains("PurchaseFailed", BusMessages);
            Assert.False(payment.IsProductPurchased(Subscription));

            payment.Restore();
            // Restore needs no condition to wait for; three frames let its result reach the bus.
            Frames(() => false, 3);
            Assert.Contains("RestoreSuccessful", BusMessages);
            // A restore that finds nothing reports no purchase outcome, so the list still holds
            // only the decline.
            Assert.Single(finished);
            Assert.Empty(StandInStore.PendingPurchases);
        }

        [Fact]
        public void AReceiptThatCantBeValidatedStaysUnpaidAndTheReceiptCacheOutlivesTheRun()
        {
            string receipt = Receipt(Course, "GPA.0001");
            Store payment = Start(() => StandInStore.GrantReceipt(Course, receipt));

            // The store holds a receipt for the course, and the app has no key to check it with.
            Assert.Equal(receipt, payment.GetProductReceipt(Course));
            Assert.False(payment.IsProductPurchased(Course));
            // Buying a product whose receipt exists but is not validated yields no outcome within
            // ten frames, and the course stays pending in the store.
            payment.Purchase(Course);
            Frames(() => false, 10);
            Assert.False(payment.IsProductPurchased(Course));
            Assert.Empty(finished);
            Assert.Equal(new[] { Course }, StandInStore.PendingPurchases);

            payment.Purchase(Subscription);
            // Read right after the call with no frames in between, so the decline is reported
            // within Purchase itself.
            Assert.Equal((false, Subscription, "PaymentDeclined"), finished.Single());

            // The next run reads the receipt from the cache the last one saved when it went to the background.
            Engine.SetFocus(false);
            PlayerPrefs.Save();
            // Save then Reload makes the next run read what was stored rather than what is in
            // memory. Start resets StandInStore without a grant, so the receipt at 161 can only
            // come from the cache.
            PlayerPrefs.Reload();
            payment = Start();
            Assert.Equal(receipt, payment.GetProductReceipt(Course));
            Assert.False(payment.IsProductPurchased(Course));
        }

        [Fact]
        public void PaymentNodesReadTheStoreAndPurchaseAndRestoreInAScript()
        {
            Store payment = Start();
            CalmScene.AddScreen("screen_A");
            const string N = "Payment.ScriptingNodes.";
            // The chain runs from the screen's activation event through each payment node in
            // order; the two productIdPort values choose the course to inspect and the
            // subscription to buy.
            var script = new ScriptDefinition()
                .Then("activated", "Screens.ScriptingNodes.ScreenActivatedEvent")
                .Then("ready", N + "PaymentIsReady")
                .Then("products", N + "PaymentGetProducts")
                .Then("info", N + "PaymentGetProductInformation", ScriptDefinition.Ports("productIdPort", Course))
                .Then("buy", N + "PaymentPurchaseProduct", ScriptDefinition.Ports("productIdPort", Subscription))
                .Then("restore", N + "PaymentRestorePurchases");
            ScriptComponent host = CalmScene.Host(script.ToString());
            // Activating screen_A fires the event node and runs the whole chain before the
            // assertions read its ports.
            CalmScene.Activate("screen_A");

            ScriptStage stage = host.Script.CurrentStage;
            PaymentIsReady ready = stage.FindNodesOfType<PaymentIsReady>().Single();
            // The three outputs are ready, payment available and store available, all true once
            // Start has returned.
            Assert.Equal((true, true, true), (ready.paymentReady.Value, ready.paymentAvailable.Value, ready.storeAvailable.Value));
            Assert.Equal(payment.GetProducts(), stage.FindNodesOfType<PaymentGetProducts>().Single().productsPort.Value);
            PaymentGetProductInformation info = stage.FindNodesOfType<PaymentGetProductInformation>().Single();
            // The title port is the course id, the status false because it is not purchased, and
            // availability true.
            Assert.Equal((Course, false, true), (info.productTitlePort.Value, info.productStatusPort.Value, info.productAvailableForPurchasePort.Value));
            // The buy node ends in the same decline as a direct purchase, and the restore node
            // posts RestoreSuccessful.
            Assert.Equal((false, Subscription, "PaymentDeclined"), finished.Single());
            Assert.Contains("RestoreSuccessful", BusMessages);
        }
    }
}
