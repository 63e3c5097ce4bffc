using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

#region FPS Counter
/// <summary>
/// Attach this script to any Text UI object to turn it into an FPS counter!
/// </summary>
[RequireComponent(typeof(Text))]
public class FPSCounter : MonoBehaviour
{
	const float fpsMeasurePeriod = 0.5f;
	private int m_FpsAccumulator = 0;
	private float m_FpsNextPeriod = 0;
	private int m_CurrentFps;
	const string display = "{0} FPS, {1} Resolution, {2} frame rate.";
	private Text m_Text;
	private Resolution currentResolution;

	private void Awake()
	{
		//force all variables to avoid vsyn issues
		Application.targetFrameRate = 60;
		QualitySettings.vSyncCount = 0;
		QualitySettings.antiAliasing = 0;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}
	private void Start()
	{
		m_FpsNextPeriod = Time.realtimeSinceStartup + fpsMeasurePeriod;
		m_Text = GetComponent<Text> ();
		currentResolution = Screen.currentResolution;
	}
	private void Update()
	{
		// measure average frames per second
		m_FpsAccumulator++;
		if (Time.realtimeSinceStartup > m_FpsNextPeriod)
		{
			m_CurrentFps = (int)(m_FpsAccumulator / fpsMeasurePeriod);
			m_FpsAccumulator = 0;
			m_FpsNextPeriod += fpsMeasurePeriod;
			currentResolution = Screen.currentResolution;
			m_Text.text = string.Format(display, m_CurrentFps, currentResolution, Application.targetFrameRate);
		}
	}
}
#endregion
