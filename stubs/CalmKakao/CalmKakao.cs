// Stand-in for CalmKakao, the app's Kakao SDK plugin (sign-in with a Kakao account, sign-out). Kakao's sign-in page
// can't be shown here and nobody completes it: a login ends cancelled on the next frame and leaves nobody signed in; a
// logout with nobody signed in is refused. Answers come on the main thread, in a frame after the call, as the plugin's
// messages to its object do.
using System.Collections.Generic;
using UnityEngine;

namespace CalmKakao
{
    public static class CalmKakao
    {
        public const string LoginCancelled = "KAKAO_LOGIN_CANCELLED";
        public const string NotLoggedIn = "KAKAO_NOT_LOGGED_IN";

        public delegate void LoginFinished(bool successful, string accessToken, string error);
        public delegate void LogoutFinished(bool successful, string error);

        static CalmKakaoMessages messages;

        /// <summary>Shows Kakao's sign-in; here the user leaves it without signing in.</summary>
        public static void Login(LoginFinished onFinished)
        {
            Answer(() => { if (onFinished != null) onFinished(false, null, LoginCancelled); });
        }

        /// <summary>Signs the user out of Kakao; here nobody is signed in.</summary>
        public static void Logout(LogoutFinished onFinished)
        {
            Answer(() => { if (onFinished != null) onFinished(false, NotLoggedIn); });
        }

        static void Answer(System.Action answer)
        {
            if (messages == null)
            {
                var host = new GameObject("CalmKakao");
                Object.DontDestroyOnLoad(host);
                messages = host.AddComponent<CalmKakaoMessages>();
            }
            messages.Pending.Enqueue(answer);
        }
    }

    /// <summary>The plugin's object: delivers the answers in its next Update.</summary>
    public sealed class CalmKakaoMessages : MonoBehaviour
    {
        internal readonly Queue<System.Action> Pending = new Queue<System.Action>();

        void Update()
        {
            while (Pending.Count > 0) Pending.Dequeue()();
        }
    }
}
