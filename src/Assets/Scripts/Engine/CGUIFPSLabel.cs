/*
 * Shows a debug-build frame-rate readout that averages the last 64 frame times in a ring buffer.
 * It exposes the resulting fps and milliseconds through a static instance set in Start.
 */
using UnityEngine;

public class CGUIFPSLabel : MonoBehaviour {
	const int NUM_SAMPLES = 64;
	int m_SampleCounter;
	float m_SampleSum;
	int m_Ms;
	int m_Fps;
	public static bool s_ShowItemDebugInfo;
	float[] m_Samples = new float[NUM_SAMPLES];
	static CGUIFPSLabel s_Instance;
	UILabel m_Label;

	void Start() {
		s_Instance = this;
		if (!Debug.isDebugBuild) {
			gameObject.SetActive(false);
			return;
		}
		m_Label = CTools.FindLabel(gameObject);
	}

	public static void ResetStaticVars() {
		s_Instance = null;
	}

	public static void SetDebugText(string text) {
	}

	void Update() {
        if (Time.timeScale == 0)
        {
            m_Label.text = string.Empty;
            return;
        }
		// Sample counter
		m_SampleSum -= m_Samples[m_SampleCounter];		
		// Subtracting the slot's old value before overwriting it keeps m_SampleSum equal to the
		// buffer total without summing all 64 slots again.
		m_Samples[m_SampleCounter++] = Time.deltaTime;
		m_SampleSum += Time.deltaTime;		
		if (m_SampleCounter >= NUM_SAMPLES) {		
			m_SampleCounter = 0;		
		}
		// Smooth counter sample 	
		float smoothDeltaTime = m_SampleSum / NUM_SAMPLES;		
		// The average always divides by all 64 slots, so unfilled zero slots count at first: ten
		// frames of 0.016 s give 0.0025 s and a reading of 400 fps until the buffer fills.
		m_Fps = (int)(1.0f / smoothDeltaTime);
		m_Ms = (int)(smoothDeltaTime * 1000);
		if (CTools.PlayedOnComputer()) {
            m_Label.text = string.Empty + CLevelInit.gameVersion + "\n" + "fps:" + m_Fps + "/" + m_Ms + "ms";
        } else {
            m_Label.text = "fps:" + m_Fps + "/" + m_Ms + "ms\n";
        }
	}

	public static int GetCurrFPS() {
		return s_Instance.m_Fps;
	}

	public static int GetCurrMs() {
		return s_Instance.m_Ms;
	}
}
