/*
 * Acts as a scene-wide access point for shared UI services: a loading overlay, a one-button
 * notice, screen navigation and the network manager, all reached through the static Instance.
 * Login and logout work the same way. Each stores the caller's callback in one shared field and
 * raises the loading overlay. Each then hands a completion handler to the account authentication
 * singleton. That handler runs the stored callback only on success and closes the overlay either
 * way.
 */
using UnityEngine;
using UnityEngine.UI;
using Accounts.Kakao;
using Accounts;

namespace ApplicationUI
{
	public class CommonUI : MonoBehaviour
    {
        [SerializeField][Tooltip("Title image instance.")]
        private OverlayLoading loading = null;
        [SerializeField][Tooltip("Title image instance.")]
        private UserNotice notice = null;
        [SerializeField][Tooltip("Title image instance.")]
        private ScreenNavigationHelper navigation = null;
        [SerializeField][Tooltip("Title image instance.")]
        private NetworkManager network = null;

        /// <summary>
        /// Assigned in Awake with no check, so if several CommonUI objects exist, the last one to
        /// wake is the one other code reaches.
        /// </summary>
        public static CommonUI Instance = null;
        
        public ScreenNavigationHelper screenNavigation
        {
            get { return navigation; }
        }

        public NetworkManager Network
        {
            get { return network; }
        }

        public void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// A true flag shows the overlay and uses waitTime as the starting value of its auto-close
        /// timer; false closes it.
        /// </summary>
        public void OverlayLoading(bool flag, float waitTime = 0.0f)
        {
            if (flag)
            {
                loading.Show(waitTime);
            }
            else
            {
                loading.Close();
            }            
        }

        public void Notice(string title)
        {
            notice.Show(title);
        }

        public void ButtonSound()
        {
            navigation.ButtonSoundPlay();
        }

        /// <summary>
        /// Shared by KakaoLogin and KakaoLogout, so a second request made before the first
        /// completes replaces the callback the first would have run.
        /// </summary>
        private Account.CallMethod callback;

        public void KakaoLogin(Account.CallMethod method)
        {
            AccountAuthenticateKakao.Instance.AuthenticateKakao(OnKakaoLoginFinished);
			callback = method;
            OverlayLoading(true);
        }

        private void OnKakaoLoginFinished(bool successful, BackendAPI.APIRequest request, string message)
        {
            // On failure the stored callback is neither run nor cleared; only the overlay is
            // closed.
            if (successful)
            {
                callback();
				callback = null;
            }

            OverlayLoading(false);
        }   
                
        public void KakaoLogout(Account.CallMethod method)
        {
            AccountAuthenticateKakao.Instance.DeauthenticateKakao(CalmKakao_OnAccountLogoutFinished);

			callback = method;
            OverlayLoading(true);
        }

        private void CalmKakao_OnAccountLogoutFinished(bool successful, BackendAPI.APIRequest request, string message)
        {
            if (successful)
            {
                callback();
                callback = null;
            }
            OverlayLoading(false);           
        }      
        private void CalmKakao_OnAccessTokenUpdated()
        {
        }
    }
}
