// Stand-in for Unity IAP's on-device receipt validation. A Google Play receipt is checked for real: its purchase data
// must carry a valid RSA (SHA-1) signature by the public key given and name the app's bundle identifier. Without a
// key, or for a receipt of another store (an App Store receipt's certificate chain can't be checked here), the
// receipt is refused with an IAPSecurityException.
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine.Purchasing.Security
{
    public class CrossPlatformValidator
    {
        readonly byte[] googlePublicKey;
        readonly string appBundleId;

        /// <summary>
        /// appleRootCert is ignored here. Unity's validator uses it to check App Store receipts,
        /// while this stub refuses them.
        /// </summary>
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
            this.googlePublicKey = googlePublicKey;
            this.appBundleId = appBundleId;
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            try
            {
                using (JsonDocument receipt = JsonDocument.Parse(unityIAPReceipt))
                {
                    string store = receipt.RootElement.GetProperty("Store").GetString();
                    if (store != GooglePlay.Name) throw new IAPSecurityException("A receipt of store " + store + " can't be checked.");
                    if (googlePublicKey == null) throw new IAPSecurityException("No Google Play public key to check the receipt with.");
                    return new IPurchaseReceipt[] { ValidateGooglePlay(receipt.RootElement.GetProperty("Payload").GetString()) };
                }
            }
            catch (Exception e) when (e is JsonException || e is FormatException || e is InvalidOperationException || e is System.Collections.Generic.KeyNotFoundException || e is CryptographicException)
            {
                throw new IAPSecurityException("The receipt is not valid: " + e.Message);
            }
        }

        GooglePlayReceipt ValidateGooglePlay(string payload)
        {
            string json, signature;
            using (JsonDocument document = JsonDocument.Parse(payload))
            {
                json = document.RootElement.GetProperty("json").GetString();
                signature = document.RootElement.GetProperty("signature").GetString();
            }
            using (RSA rsa = RSA.Create())
            {
                rsa.ImportSubjectPublicKeyInfo(googlePublicKey, out _);
                if (!rsa.VerifyData(Encoding.UTF8.GetBytes(json), Convert.FromBase64String(signature), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1))
                {
                    throw new IAPSecurityException("The receipt's signature is not valid.");
                }
            }
            using (JsonDocument purchase = JsonDocument.Parse(json))
            {
                JsonElement data = purchase.RootElement;
                string packageName = data.GetProperty("packageName").GetString();
                if (packageName != appBundleId) throw new IAPSecurityException("The receipt is for another app: " + packageName);
                return new GooglePlayReceipt(data.GetProperty("productId").GetString(), data.GetProperty("orderId").GetString(), packageName,
                    data.GetProperty("purchaseToken").GetString(), DateTimeOffset.FromUnixTimeMilliseconds(data.GetProperty("purchaseTime").GetInt64()).UtcDateTime,
                    (GooglePurchaseState)data.GetProperty("purchaseState").GetInt32());
            }
        }
    }
}
