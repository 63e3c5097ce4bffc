/*
 * Shows frames per second, the screen resolution and the target frame rate in a Text, updated
 * every half second of real time. Update counts frames. Once realtimeSinceStartup passes the
 * period end, it divides the count by 0.5 and resets the count; for example, 31 frames give 62
 * FPS.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UnityStandardAssets.Utility {
    [RequireComponent(typeof(UnityEngine.UI.Text))]
    public class FPSCounter : MonoBehaviour {
        const float fpsMeasurePeriod = 0.5f;
        const string display = "{0} FPS, {1} Resolution, {2} frame rate.";
        private int m_FpsAccumulator = 0;
        private float m_FpsNextPeriod = 0;
        private int m_CurrentFps;
        private Text m_Text;
        Resolution currentResolution;

        [SerializeField][Tooltip("Should this text only be visible in development builds?")] bool onlyDevelopment;


        void Awake() {
            if (onlyDevelopment && !Debug.isDebugBuild) {
                //기본 FPS Counter 텍스트 게임 오브젝트 명령을 비활성화
                gameObject.SetActive(false);
            }
        }

        void Start() {
            m_FpsNextPeriod = Time.realtimeSinceStartup + fpsMeasurePeriod;
            m_Text = GetComponent<Text>();
            currentResolution = Screen.currentResolution;
        }


        void Update() {
            // 측정 주기 재생
            m_FpsAccumulator++;
            if (Time.realtimeSinceStartup > m_FpsNextPeriod) {
                // FPS 측정하기
                m_CurrentFps = (int)(m_FpsAccumulator / fpsMeasurePeriod);
                m_FpsAccumulator = 0;
                // Advancing the end by the period, rather than measuring from now, keeps the
                // windows back to back so late frames cause no drift.
                m_FpsNextPeriod += fpsMeasurePeriod;
                currentResolution = Screen.currentResolution;
                m_Text.text = string.Format(display, m_CurrentFps, currentResolution, Application.targetFrameRate);
            }
         }
    }
}
