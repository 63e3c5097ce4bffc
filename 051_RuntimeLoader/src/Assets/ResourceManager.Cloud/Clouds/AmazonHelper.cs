/*
 * Builds requests that get, put and delete objects of an S3 bucket and signs them with AWS
 * Signature Version 4. Each public method creates the request for the object's virtual-hosted URL
 * and sets any Content-Type. It then passes the method name and body bytes to Sign, which adds the
 * date, body hash and Authorization headers. Sign only sets headers, so it runs after the request
 * exists; the caller starts the request.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using ResourceManager.Network;
using ResourceManager.Network.Requests;
using Utils;

namespace ResourceManager.Cloud.Clouds
{
	/// <summary>
	/// Requests on the objects of an Amazon S3 bucket through the REST API, signed with AWS Signature Version 4.
	/// The requests are made and started by the web request layer.
	/// </summary>
	internal static class AmazonHelper
	{
		private const string Algorithm = "AWS4-HMAC-SHA256";
		private const string Service = "s3";
		/// <summary>
		/// The headers the signature covers, lowercase and sorted; the canonical request in Sign
		/// lists exactly these three, so Content-Type is sent but not signed.
		/// </summary>
		private const string SignedHeaders = "host;x-amz-content-sha256;x-amz-date";

		internal static IWebRequest DownloadS3File(string keyID, string secretKey, string region, string bucket, string objectPath, string filePath)
		{
			var webRequest = WebRequest.DownloadFile(GetObjectUrl(region, bucket, objectPath), null, filePath);
			// A GET has no body, so the signed and sent body hash is that of an empty byte array.
			Sign(webRequest, "GET", keyID, secretKey, region, bucket, objectPath, new byte[0]);
			return webRequest;
		}

		internal static IWebRequest DownloadS3(string keyID, string secretKey, string region, string bucket, string objectPath)
		{
			var webRequest = WebRequest.Get(GetObjectUrl(region, bucket, objectPath), null);
			Sign(webRequest, "GET", keyID, secretKey, region, bucket, objectPath, new byte[0]);
			return webRequest;
		}

		internal static IWebRequest UploadS3Text(string keyID, string secretKey, string region, string bucket, string objectPath, string contentType, string text)
		{
			var webRequest = WebRequest.UploadText(GetObjectUrl(region, bucket, objectPath), null, text);
			webRequest.SetRequestHeader("Content-Type", contentType);
			Sign(webRequest, "PUT", keyID, secretKey, region, bucket, objectPath, Encoding.UTF8.GetBytes(text));
			return webRequest;
		}

		internal static IWebRequest UploadS3File(string keyID, string secretKey, string region, string bucket, string objectPath, string contentType, string filePath)
		{
			var webRequest = WebRequest.UploadFile(GetObjectUrl(region, bucket, objectPath), null, filePath);
			webRequest.SetRequestHeader("Content-Type", contentType);
			// The whole file is read into memory here to hash it for the signature, so the file
			// must exist when the request is built.
			Sign(webRequest, "PUT", keyID, secretKey, region, bucket, objectPath, File.ReadAllBytes(filePath));
			return webRequest;
		}

		internal static IWebRequest DeleteS3(string keyID, string secretKey, string region, string bucket, string objectPath)
		{
			var webRequest = WebRequest.Delete(GetObjectUrl(region, bucket, objectPath), null);
			Sign(webRequest, "DELETE", keyID, secretKey, region, bucket, objectPath, new byte[0]);
			return webRequest;
		}

		private static string GetHost(string region, string bucket)
		{
			return string.Format("{0}.s3.{1}.amazonaws.com", bucket, region);
		}

		private static string GetObjectUrl(string region, string bucket, string objectPath)
		{
			return string.Format("https://{0}{1}", GetHost(region, bucket), GetCanonicalUri(objectPath));
		}

		private static string GetCanonicalUri(string objectPath)
		{
			// Leading slashes are dropped and each segment is escaped on its own, so '/' stays a
			// separator: "/docs/a b.txt" becomes "/docs/a%20b.txt", and an empty path gives "/".
			string[] segments = objectPath.TrimStart('/').Split('/');
			for (int i = 0; i < segments.Length; i++)
			{
				segments[i] = Uri.EscapeDataString(segments[i]);
			}
			return "/" + string.Join("/", segments);
		}

		/// <summary>
		/// Sets the date, payload hash and authorization headers of the request.
		/// </summary>
		private static void Sign(IWebRequest webRequest, string method, string keyID, string secretKey, string region, string bucket, string objectPath, byte[] payload)
		{
			// The time is read once so that the x-amz-date header, the signed timestamp and the
			// date in the credential scope all agree.
			DateTime now = DateTime.UtcNow;
			string amzDate = now.ToString("yyyyMMdd'T'HHmmss'Z'", CultureInfo.InvariantCulture);
			string dateStamp = now.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
			string payloadHash = HexUtils.BytesToHex(HashUtils.ComputeSHA256(payload));
			string scope = string.Format("{0}/{1}/{2}/aws4_request", dateStamp, region, Service);

			// The lines follow the SigV4 canonical request: method, URI, an empty query string,
			// the header lines, a blank line ending them, the signed header list and the body
			// hash.
			string canonicalRequest = string.Join("\n",
				method,
				GetCanonicalUri(objectPath),
				string.Empty,
				"host:" + GetHost(region, bucket),
				"x-amz-content-sha256:" + payloadHash,
				"x-amz-date:" + amzDate,
				string.Empty,
				SignedHeaders,
				payloadHash);
			string stringToSign = string.Join("\n", Algorithm, amzDate, scope, HexUtils.BytesToHex(HashUtils.ComputeSHA256(canonicalRequest)));

			// The key is chained through HMACs of date, region, service and the terminator, so a
			// signature holds only for that day, region and service.
			byte[] signingKey = HmacSha256(Encoding.UTF8.GetBytes("AWS4" + secretKey), dateStamp);
			signingKey = HmacSha256(signingKey, region);
			signingKey = HmacSha256(signingKey, Service);
			signingKey = HmacSha256(signingKey, "aws4_request");
			string signature = HexUtils.BytesToHex(HmacSha256(signingKey, stringToSign));

			webRequest.SetRequestHeader("x-amz-date", amzDate);
			webRequest.SetRequestHeader("x-amz-content-sha256", payloadHash);
			webRequest.SetRequestHeader("Authorization", string.Format("{0} Credential={1}/{2}, SignedHeaders={3}, Signature={4}", Algorithm, keyID, scope, SignedHeaders, signature));
		}

		private static byte[] HmacSha256(byte[] key, string data)
		{
			return HashUtils.ComputeHmacSHA256(key, Encoding.UTF8.GetBytes(data));
		}
	}
}
