using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/**
	GameShouter is just a silly helper class to show obnoxious messages on the screen,
	typically to complain about stuff during development.
*/
class GameShouter : MonoBehaviour
{
	//----------------------------------------------------------------------
	// Fields
	//----------------------------------------------------------------------

	private static GameShouter s_Instance;

	private Text m_Text;
	
	private Image m_Panel;

	/// <summary>
	/// While set, Say, ReplaceText and Clear are ignored. SayError still overrides it, and only
	/// ClearError resets it.
	/// </summary>
	private static bool s_ShowingError = false;


	//----------------------------------------------------------------------
	// Methods
	//----------------------------------------------------------------------

	/// <summary>
	/// Get the singleton instance. Will be NULL if we never instanced it!
	/// </summary>
	public static GameShouter GetInstance()
	{
		return s_Instance;
	}

	/// <summary>
	/// Request the singleton instance. If it doesn't exist, it will be created.
	/// </summary>
	public static GameShouter RequestInstance()
	{
		if (s_Instance != null)
			return s_Instance;

		// Create the object

		GameObject shouterGO = CTools.CreateGOFromRes("Prefabs/GUI/_GameShouter",
                                                      "_GameShouter",
                                                      string.Empty);                                              

		if (shouterGO == null)
			return null;

		// Persists across scenes. OnLevelWasLoaded clears non-error text on each load.
		DontDestroyOnLoad(shouterGO);

		// Fetch a reference to the script
		GameShouter shouter = shouterGO.GetComponent<GameShouter>();
		// On these failures s_Instance stays unset, so the next request tries to create the object
		// again.
		if (shouter == null) {
			Debug.LogError("GameShouter: missing GameShouter script on _GameShouter object");
			return null;
		}

		// Fetch a reference to the GUIText

		GameObject guiTextGO = GameObject.Find("/_GameShouter/Text");
		// The second test also catches an object Unity has already destroyed.
		if (guiTextGO == null || !guiTextGO) {
			Debug.LogError("GameShouter: could not find /_GameShouter/Text object");
			return null;
		}

		shouter.m_Text = guiTextGO.GetComponent<Text>();
		if (shouter.m_Text == null) {
			Debug.LogError("GameShouter: missing Text component at /_GameShouter/Text object");
			return null;
		}
			
		s_Instance = shouter;
		return shouter;
	}


	/// <summary>
	/// Say something in white.
	/// </summary>
	/// <param name="msg">The message</param>
	public static void Say(string msg)
	{
		RequestInstance();
		if (s_ShowingError)
			return;

		// Stops any running fade or pulse before starting a new one.
		s_Instance.StopAllCoroutines();

		// A message already at the end of the text is not appended again; only its fade restarts.
		// An empty msg always matches.
		if (s_Instance.m_Text.text.EndsWith(msg))
		{
			s_Instance.StartCoroutine(s_Instance.FadeOutCor());
			return;
		}

		string curr = s_Instance.m_Text.text;
		// Appends on a new line, so messages stack until the fade erases them.
		string newMsg = (curr == string.Empty) ? msg : (curr + "\n" + msg);
		s_Instance.m_Text.text = newMsg;
		s_Instance.StartCoroutine(s_Instance.FadeOutCor());
	}

	/// <summary>
	/// Say something in white. Delete previous messages.
	/// </summary>
	public static void ReplaceText(string msg, bool fade = true)
	{
		RequestInstance();
		if (s_ShowingError)
			return;

		s_Instance.StopAllCoroutines();

		s_Instance.m_Text.text = msg;

		if (fade)
		{
			s_Instance.StartCoroutine(s_Instance.FadeOutCor());
		}
		else
		{
			s_Instance.StartCoroutine(s_Instance.PulseCor());
		}

	}

	/// <summary>
	/// Say something in red. This never fades out. Colors it red.
	/// Call ClearError() to show messages in their normal color again.
	/// </summary>
	public static void SayError(string msg)
	{
		RequestInstance();

		s_Instance.StopAllCoroutines();

		s_Instance.m_Text.text = msg;
		// Red stays because no fade is started. The next fade or pulse sets white again.
		s_Instance.m_Text.color = new Color(1.0f, 0.2f, 0.2f, 1.0f);

		s_ShowingError = true;
	}

	/// <summary>
	/// Remove any message displayed on the screen.
	/// </summary>
	public static void Clear()
	{
		if (s_ShowingError)
			return;
	
		ReplaceText(string.Empty, true);
	}

	public static void ClearError()
	{
		s_ShowingError = false;
		// The flag is cleared first, otherwise ReplaceText would return early.
		ReplaceText(string.Empty, true);

	}

	//----------------------------------------------------------------------
	// Callbacks
	//----------------------------------------------------------------------

	private void OnLevelWasLoaded(int levelID)
	{
		// Clear leaves an error message in place.
		Clear();
	}

	//----------------------------------------------------------------------
	// Coroutines
	//----------------------------------------------------------------------

	private IEnumerator FadeOutCor()
	{
		float i = 1.0f;
		// Alpha drops from 1 by 0.05 every 0.1 s, about 2 s in all, then the text is erased.
		while (i >= 0)
		{
			
			Color textColor = new Color(1.0f, 1.0f, 1.0f, i);
				
			
			m_Text.color = textColor;
			
			yield return new WaitForSeconds(0.1f);
			i -= 0.05f;

		}

		// Erasing the text means the next Say starts a fresh list instead of appending.
		s_Instance.m_Text.text = string.Empty;
	}


	private IEnumerator PulseCor()
	{
		// Never ends on its own. Alpha swings between 1 and about 0.5, about 1 s each way, until
		// the next Say, ReplaceText or SayError stops it.
		while(true)
		{
			float i = 1.0f;
			while (i >= 0.5f)
			{
				
				Color textColor = new Color(1.0f, 1.0f, 1.0f, i);
				
				
				m_Text.color = textColor;
				
				yield return new WaitForSeconds(0.1f);
				i -= 0.05f;
				
			}
			while (i <= 1.0f)
			{
				
				Color textColor = new Color(1.0f, 1.0f, 1.0f, i);
				
				
				m_Text.color = textColor;
				
				yield return new WaitForSeconds(0.1f);
				i += 0.05f;
			}
		}
	}
};
