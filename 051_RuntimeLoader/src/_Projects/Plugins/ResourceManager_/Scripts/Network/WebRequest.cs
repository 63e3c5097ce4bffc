/*
 * Chooses the transport for each request by URL scheme. ftp URLs go to the FTP request class
 * together with the given credentials, and every other scheme goes to UnityWebRequestWrapper,
 * where credentials are not passed. StopRequests stops both kinds of request, but UpdateRequests
 * forwards only to the Unity wrapper, because FTP requests advance through their own async
 * callbacks.
 */
using System;
using ResourceManager.Network.Requests;
using System.Net;
using FtpWebRequest = ResourceManager.Network.Requests.FtpWebRequest;

namespace ResourceManager.Network
{
    internal static class WebRequest
    {
        private const string FtpScheme = "ftp";

        private static bool IsInEditor {  get { return UnityEngine.Application.isEditor; } }

        internal static void UpdateRequests()
        {
            UnityWebRequestWrapper.UpdateRequests();
        }

        internal static void StopRequests()
        {
            UnityWebRequestWrapper.StopRequests();
            FtpWebRequest.StopRequests();
        }

        public static IWebRequest DownloadFile(string url, ICredentials credentials, string filePath)
        {
            if (url == null)
                throw new ArgumentNullException("url");

            if (filePath == null)
                throw new ArgumentNullException("filePath");

            if (string.Equals(new Uri(url).Scheme, FtpScheme))
                return FtpWebRequest.DownloadFile(url, credentials, filePath);

            // On this path credentials are ignored.
            return UnityWebRequestWrapper.DownloadFile(url, filePath);
        }

        public static IWebRequest UploadFile(string url, ICredentials credentials, string filePath)
        {
            if (url == null)
                throw new ArgumentNullException("url");

            if (filePath == null)
                throw new ArgumentNullException("filePath");

            if (string.Equals(new Uri(url).Scheme, FtpScheme))
                return FtpWebRequest.UploadFile(url, credentials, filePath);

            return UnityWebRequestWrapper.UploadFile(url, filePath);
        }

        public static IWebRequest UploadData(string url, ICredentials credentials, byte[] uploadData)
        {
            if (url == null)
                throw new ArgumentNullException("url");

            if (uploadData == null)
                throw new ArgumentNullException("uploadData");

            if (string.Equals(new Uri(url).Scheme, FtpScheme))
                return FtpWebRequest.UploadBytes(url, credentials, uploadData);

            // The FTP factory for byte uploads is named UploadBytes.
            return UnityWebRequestWrapper.UploadBytes(url, uploadData);
        }

        public static IWebRequest UploadText(string url, ICredentials credentials, string uploadText)
        {
            if (url == null)
                throw new ArgumentNullException("url");

            if (uploadText == null)
                throw new ArgumentNullException("uploadText");

            if (string.Equals(new Uri(url).Scheme, FtpScheme))
                return FtpWebRequest.UploadText(url, credentials, uploadText);

            return UnityWebRequestWrapper.UploadText(url, uploadText);
        }

        public static IWebRequest Get(string url, ICredentials credentials)
        {
            if (url == null)
                throw new ArgumentNullException("url");

            if (string.Equals(new Uri(url).Scheme, FtpScheme))
                return FtpWebRequest.Get(url, credentials);

            return UnityWebRequestWrapper.Get(url);
        }

        public static IWebRequest Delete(string url, ICredentials credentials)
        {
            if (url == null)
                throw new ArgumentNullException("url");

            if (string.Equals(new Uri(url).Scheme, FtpScheme))
                return FtpWebRequest.Delete(url, credentials);

            return UnityWebRequestWrapper.Delete(url);
        }

        public static IWebRequest CreateDirectory(string url, ICredentials credentials)
        {
            if (url == null)
                throw new ArgumentNullException("url");

            if (string.Equals(new Uri(url).Scheme, FtpScheme))
                return FtpWebRequest.CreateDirectory(url, credentials);

            // No directory creation exists for non-FTP schemes, so callers receive null instead of
            // a request.
            return null;
        }
    }
}
