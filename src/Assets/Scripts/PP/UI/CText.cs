/*
 * Loads localized game strings from an XML text resource into a per-language list and serves them
 * by key, checking a small built-in table first for a few keys. One component instance, created on
 * demand by RequestInstance and kept across scene loads, holds the loaded list, the map of labels
 * it has translated, and the state of one label being typed out character by character in Update.
 * GetText resolves gamepad-specific variants and falls back between them. RefreshLabelTexts
 * rewrites every UILabel whose text starts with '@' and remembers the original key so a later
 * refresh can translate it again. The remaining static methods are tools that convert
 * tab-separated sources to the XML format, export to CSV and log untranslated labels.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Text.RegularExpressions;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class CText : MonoBehaviour
{
	/// <summary>
	/// When true, the full GetText lookup returns "TEST TEXT" for every key; built-in table matches
	/// in the short overloads still come first.
	/// </summary>
	private bool m_TestModeOn = false;

	/// <summary>
	/// Label currently being typed out by Update; null means no typing is in progress, and
	/// SetTypedOutLabel refuses a different label while it is set.
	/// </summary>
	private UILabel m_TypedOutLabel = null;
	/// <summary>
	/// Seconds between typed characters, measured in real time; SetTypedOutLabel falls back to this
	/// value when given a delay of zero or less.
	/// </summary>
	private float m_TypeDelay = 0.001f;
	private int m_CurrentCharIdx = 0;
	/// <summary>
	/// Real-time moment at which the next character may be emitted; 0 makes the next Update emit at
	/// once.
	/// </summary>
	private float m_NextCharTime = 0f;
	/// <summary>
	/// Text built so far, which can run ahead of what the label shows while a format tag or escape
	/// is being copied.
	/// </summary>
	private string m_LabelTempText;
	private string m_StringToTypeOut;
	private bool m_FadeTypedOutTextWhenDone = false;
	/// <summary>
	/// Time.time when typing finished; 0 doubles as "not yet recorded", so the first Update after
	/// the end only stores the time.
	/// </summary>
	private float m_TypingDoneTime = 0f;
	private float m_TypedOutTextShowTime = 0f;
	/// <summary>
	/// True between a '[' and the next ']' in the typed string, so tag characters are added without
	/// delay and without updating the label.
	/// </summary>
	private bool m_TypingFormatActive = false;
	/// <summary>
	/// Maps each label translated by RefreshLabelText to its original text starting with '@'; only
	/// the first text seen for a label is kept.
	/// </summary>
	private Dictionary<UILabel, string> m_ReplacedTexts = new Dictionary<UILabel, string>();
	/// <summary>
	/// Loaded entries in file order, searched linearly by name; during loading a later entry with
	/// the same name replaces the earlier one.
	/// </summary>
	private List<GameTextsStruct> m_GameTexts = new List<GameTextsStruct>();

	/// <summary>
	/// Key of the built-in table; as a struct it compares by both fields, so one label can carry
	/// one string per language.
	/// </summary>
	private struct LocalizedLabel
	{
		public string text;
		public SystemLanguage language;

		public LocalizedLabel(string text, SystemLanguage language)
		{
			this.text = text;
			this.language = language;
		}
	};

	/// <summary>
	/// Built-in strings checked before the loaded list by the one- and two-argument GetText
	/// overloads. Filled once by the static constructor; adding the same label and language twice
	/// throws and fails type initialization.
	/// </summary>
	private static Dictionary<LocalizedLabel, string> s_BasicTranslations = new Dictionary<LocalizedLabel, string>();
	private XmlReader m_Reader = null;
	private static CText s_Instance = null;
	private static bool s_Ready = false;

	/// <summary>
	/// Runs once before the class is first used, so these strings are available before any instance
	/// or XML resource exists.
	/// </summary>
	static CText()
	{
		// NOTE: this is for 'values', not 'resources'...
		AddBasicTranslation( "WARMING_UP",    SystemLanguage.English,  "WARMING UP");
		AddBasicTranslation( "WARMING_UP",    SystemLanguage.Czech,    "ZAHŘÍVÁNÍ");
		AddBasicTranslation( "CONNECTING",    SystemLanguage.English,  "CONNECTING");
		AddBasicTranslation( "CONNECTING",    SystemLanguage.Czech,    "PŘIPOJOVÁNÍ");
		AddBasicTranslation( "WARNING_YOU_ARE_PLAYING_ANONYMOUSLY", SystemLanguage.English,  "WARNING: PLAYING ANONYMOUSLY, PROGRESS IS SAVED ONLY LOCALLY!");
		AddBasicTranslation( "WARNING_YOU_ARE_PLAYING_ANONYMOUSLY", SystemLanguage.Czech,    "POZOR: HRAJETE BEZ PŘIHLÁŠENÍ, POSTUP SE UKLÁDÁ JEN LOKÁLNĚ!");
		AddBasicTranslation( "WARNING_COULD_NOT_LOG_IN",    SystemLanguage.English,  "WARNING: COULD NOT LOG IN");
		AddBasicTranslation( "WARNING_COULD_NOT_LOG_IN",    SystemLanguage.Czech,    "POZOR: PŘIHLÁŠENÍ SELHALO");
		AddBasicTranslation( "WARNING_INVALID_SAVE_FILE",    SystemLanguage.English,  "WARNING: SAVE FILE IS CORRUPTED!");
		AddBasicTranslation( "WARNING_INVALID_SAVE_FILE",    SystemLanguage.Czech,    "POZOR: SOUBOR S ULOŽENOU HROU JE POŠKOZEN!");
		AddBasicTranslation( "SYNCING",       SystemLanguage.English,  "SYNCING");
		AddBasicTranslation( "SYNCING",       SystemLanguage.Czech,    "SYNCHRONIZACE");
		AddBasicTranslation( "RESTORING_GAME_STATE",  SystemLanguage.English,  "RESTORING GAME STATE");
		AddBasicTranslation( "RESTORING_GAME_STATE",  SystemLanguage.Czech,    "NAČTENÍ STAVU HRY");
		AddBasicTranslation( "RETURNING_TO_GAME",  SystemLanguage.English,  "RETURNING TO GAME");
		AddBasicTranslation( "RETURNING_TO_GAME",  SystemLanguage.Czech,    "NÁVRAT DO HRY");
		AddBasicTranslation( "PRESS_A_TO_PLAY",  SystemLanguage.English,  "PRESS [00bf5f]A[-] TO PLAY" );
		AddBasicTranslation( "NOT_LOGGED_IN",  SystemLanguage.English,  "NOT LOGGED IN" );
		AddBasicTranslation( "NOT_LOGGED_IN",  SystemLanguage.Czech,    "BEZ PŘIHLÁŠENÍ" );
		AddBasicTranslation( "LOADING",  SystemLanguage.English,  "LOADING" );
		AddBasicTranslation( "LOADING",  SystemLanguage.Czech,  "NAHRÁVÁM" );
		AddBasicTranslation( "LOADING",  SystemLanguage.Spanish,  "CARGANDO" );
		AddBasicTranslation( "LOADING",  SystemLanguage.French,  "CHARGEMENT" );
		AddBasicTranslation( "LOADING",  SystemLanguage.Italian,  "CARICAMENTO" );
		AddBasicTranslation( "LOADING",  SystemLanguage.German,  "LÄDT" );
		AddBasicTranslation( "LOADING",  SystemLanguage.Russian,  "ЗАГРУЗКА" );
		AddBasicTranslation( "LOADING",  SystemLanguage.Chinese,  "加载中" );
		AddBasicTranslation( "ERROR",  SystemLanguage.English,  "ERROR" );
		AddBasicTranslation( "ERROR",  SystemLanguage.Czech,  "CHYBA" );
		AddBasicTranslation( "ERROR",  SystemLanguage.Spanish,  "ERROR" );
		AddBasicTranslation( "ERROR",  SystemLanguage.French,  "ERREUR" );
		AddBasicTranslation( "ERROR",  SystemLanguage.Italian,  "ERRORE" );
		AddBasicTranslation( "ERROR",  SystemLanguage.German,  "FEHLER" );
		AddBasicTranslation( "ERROR",  SystemLanguage.Russian,  "ОШИБКА" );
		AddBasicTranslation( "ERROR",  SystemLanguage.Chinese,  "错误" );
		AddBasicTranslation( "CONTINUE",  SystemLanguage.English,  "CONTINUE" );
		AddBasicTranslation( "CONTINUE",  SystemLanguage.Czech,  "POKRAČOVAT" );
		AddBasicTranslation( "CONTINUE",  SystemLanguage.Spanish,  "CONTINUAR" );
		AddBasicTranslation( "CONTINUE",  SystemLanguage.French,  "CONTINUER" );
		AddBasicTranslation( "CONTINUE",  SystemLanguage.Italian,  "CONTINUA" );
		AddBasicTranslation( "CONTINUE",  SystemLanguage.German,  "FORTFAHREN" );
		AddBasicTranslation( "CONTINUE",  SystemLanguage.Russian,  "ПРОДОЛЖИТЬ" );
		AddBasicTranslation( "CONTINUE",  SystemLanguage.Chinese,  "继续" );
		AddBasicTranslation( "OK",  SystemLanguage.English,  "OK" );
		AddBasicTranslation( "OK",  SystemLanguage.Czech,  "OK" );

		AddBasicTranslation( "ENEMY_ALERTED",  SystemLanguage.English,  "ENEMY ALERTED" );
		AddBasicTranslation( "ENEMY_ALERTED",  SystemLanguage.Czech,  "NEPŘÍTEL ZALARMOVÁN" );
		AddBasicTranslation( "OBJ_UPDATED",  SystemLanguage.English,  "OBJECTIVES UPDATED" );
		AddBasicTranslation( "OBJ_UPDATED",  SystemLanguage.Czech,  "CÍLE MISE ZMĚNĚNY" );
		AddBasicTranslation( "SPOTTED_BY_ENEMY",  SystemLanguage.English,  "SPOTTED!" );
		AddBasicTranslation( "SPOTTED_BY_ENEMY",  SystemLanguage.Czech,  "ZPOZOROVÁN!" );
		AddBasicTranslation( "ACTION_IMPOSSIBLE",  SystemLanguage.English,  "Impossible" );
		AddBasicTranslation( "ACTION_IMPOSSIBLE",  SystemLanguage.Czech,  "Nelze provést" );
	}

	private static void AddBasicTranslation(string label, SystemLanguage language, string localizedText)
	{
		// Dictionary.Add throws ArgumentException on a duplicate key rather than overwriting.
		s_BasicTranslations.Add(new LocalizedLabel(label, language), localizedText);
	}

	public static CText Instance()
	{
		// May return null; callers that need an instance use RequestInstance.
		return s_Instance;
	}

	/// <summary>
	/// Creates a GameObject with the component on first use; AddComponent runs Awake at once, so
	/// the texts for the stored language are loaded before this returns.
	/// </summary>
	public static CText RequestInstance()
	{
		if ( s_Instance == null )
		{
			GameObject obj = new GameObject("_CText");
			s_Instance = obj.AddComponent<CText>();
			
			// wait for Awake() to kick in.
			if ( s_Instance == null )
			{
				Debug.LogError("CText: could not create script, or Awake() was not called!");
				return null;
			}
		}

		return s_Instance;
	}

	/// <summary>
	/// True only after Start has run, which comes after Awake and the initial text load.
	/// </summary>
	public static bool Ready()
	{
		return s_Ready;
	}
	
	void Awake()
	{
		// A second component removes only itself, not its GameObject, and the existing singleton
		// is kept.
		if ( s_Instance != null )
		{
			Debug.LogWarning( "CText: created instance '" + name + "' but another exists ('" + s_Instance.gameObject.name + "'), preferring the old one" );
			Destroy(this);
			return;
		}

		s_Instance = this;

		// Keeps the loaded texts and typing state alive across scene loads.
		DontDestroyOnLoad(gameObject);

		// Loads the file matching the stored language, e.g. "CZECH" loads Texts/AT_STRINGS_cze.
		InitGameTextsStruct(GetCurrLangSuffix());

		Debug.Log( "CText: created" );
	}

	void OnDestroy()
	{
		// Guarded so a rejected duplicate, destroyed in Awake, leaves the singleton reference
		// untouched.
		if ( s_Instance == this )
		{
			Debug.Log( "CText: destroyed" );

			s_Instance = null;
		}
	}

	IEnumerator Start()
	{
		// Start runs after Awake, so Ready reports true only once the initial load has finished.
		s_Ready = true;
		yield break;
	}

	/// <summary>
	/// Produces the same uppercase names that GetCurrLangSuffix and GetCurrLang read back; English
	/// and any unlisted language give defaultValue.
	/// </summary>
	public static string LanguageEnumToString( SystemLanguage langId, string defaultValue)
	{
		switch ( langId )
		{
			case SystemLanguage.Czech: return "CZECH";
			case SystemLanguage.Italian: return "ITALIAN";
			case SystemLanguage.Russian: return "RUSSIAN";
			case SystemLanguage.Spanish: return "SPANISH";
			case SystemLanguage.German: return "GERMAN";
			case SystemLanguage.French: return "FRENCH";
			case SystemLanguage.Chinese: return "CHINESE";
			default: return defaultValue;
		}
	}

	/// <summary>
	/// Emits at most one character per frame once its time has come. '#' and '^' are pause markers
	/// that are never shown, adding 5 or 100 extra delays. With a delay of 0.02 s, '#' schedules
	/// the next character 0.02 + 0.1 = 0.12 s later and '^' 2.02 s later.
	/// </summary>
	void Update ()
	{
		if ( m_TypedOutLabel != null )
		{
			if ( m_CurrentCharIdx < m_StringToTypeOut.Length )
			{
				if ( Time.realtimeSinceStartup > m_NextCharTime )
				{
					m_NextCharTime = Time.realtimeSinceStartup + m_TypeDelay;
					 
					if ( m_StringToTypeOut[m_CurrentCharIdx] == '#' )
					{
						m_NextCharTime += m_TypeDelay * 5f;
					}
					else if ( m_StringToTypeOut[m_CurrentCharIdx] == '^' )
					{
						m_NextCharTime += m_TypeDelay * 100f;
					}
					else
					{
						// Tracking brackets lets a whole tag appear in the label at once instead
						// of as raw characters.
						if ( m_StringToTypeOut[m_CurrentCharIdx] == '[' )
							m_TypingFormatActive = true;
						else if ( m_StringToTypeOut[m_CurrentCharIdx] == ']' )
							m_TypingFormatActive = false;

						m_LabelTempText = m_LabelTempText + m_StringToTypeOut[m_CurrentCharIdx];

						// A backslash is held back with the character after it so an escape
						// sequence is never shown half-typed; resetting the time lets the next
						// frame continue without waiting.
						if ( m_TypingFormatActive || m_StringToTypeOut[m_CurrentCharIdx] == '\\' )
						{
							// no delays
							m_NextCharTime = 0f;
						}
						else
						{
							// The label only receives the built text here, so held-back tag and
							// escape characters appear together with the next plain character.
							m_TypedOutLabel.text = m_LabelTempText;
						}
					}

					m_CurrentCharIdx++;
				}
			}
			else
			{
				if ( m_FadeTypedOutTextWhenDone )
				{
					// Scaled Time.time is used here while typing uses real time, so the show time
					// stops counting while the time scale is 0.
					if ( m_TypingDoneTime == 0f )
					{
						m_TypingDoneTime = Time.time;
					}
					else
					{
						if ( Time.time - m_TypingDoneTime > m_TypedOutTextShowTime )
						{
							// Starts a 2-second tween to transparent white; clearing the field
							// ends tracking so another label can be typed.
							TweenColor.Begin( m_TypedOutLabel.gameObject, 2f, new Color(1f,1f,1f,0f) );
							m_TypedOutLabel = null;
						}
					}
				}
				else
				{
					// Finished
					m_TypedOutLabel = null;
				}
			}
		}
	}
	
	/// <summary>
	/// Requires an existing instance. Calling again with the same label restarts typing from the
	/// start, while a different label is rejected as long as one is in progress. The label is
	/// cleared at once and filled by Update.
	/// </summary>
	static public void SetTypedOutLabel( UILabel label, string text, bool fade_when_done, float show_time, float typing_delay)
	{
		if ( s_Instance.m_TypedOutLabel != null && s_Instance.m_TypedOutLabel != label )
		{
			Debug.LogError("CText.SetTypedOutLabel(): another label is in progress");
			return;
		}

		label.text = string.Empty;
		s_Instance.m_TypedOutLabel = label;
		s_Instance.m_StringToTypeOut = text;
		s_Instance.m_NextCharTime = 0f;
		s_Instance.m_LabelTempText = string.Empty;
		s_Instance.m_CurrentCharIdx = 0;
		s_Instance.m_FadeTypedOutTextWhenDone = fade_when_done;
		s_Instance.m_TypingDoneTime = 0f;
		s_Instance.m_TypedOutTextShowTime = show_time;
		s_Instance.m_TypingFormatActive = false;

		if ( typing_delay > 0f )
			s_Instance.m_TypeDelay = typing_delay;
		else
			s_Instance.m_TypeDelay = 0.001f;
	}

	/// <summary>
	/// Checks the built-in table for the raw name in the current language first; only on a miss
	/// does it run the full lookup, which also strips '@' and resolves gamepad variants.
	/// </summary>
	static public string GetText( string text_name )
	{
		LocalizedLabel label = new LocalizedLabel(text_name, GetCurrLang());
		if (s_BasicTranslations.ContainsKey(label))
		{
			return s_BasicTranslations[label];
		}

		string file_name = string.Empty;
		string text = GetText( text_name, string.Empty, out file_name);
		return text;
	}

	/// <summary>
	/// Same as the one-argument form, except that the full lookup searches for name_character.
	/// </summary>
	static public string GetText( string text_name, string character)
	{
		LocalizedLabel label = new LocalizedLabel(text_name, GetCurrLang());
		if (s_BasicTranslations.ContainsKey(label))
		{
			return s_BasicTranslations[label];
		}

		string file_name = string.Empty;
		string text = GetText( text_name, character, out file_name);
		return text;
	}

	/// <summary>
	/// Normalises the key, then searches the loaded list first by exact name and then
	/// case-insensitively. When several variants exist one is picked at random, and file_name
	/// receives its sound file name. On a miss the first call retries once with the gamepad suffix
	/// removed or, when there is none, with _GPVER appended; if that also misses it logs a warning
	/// and returns the last name searched with underscores turned into spaces.
	/// </summary>
	static public string GetText( string text_name, string character, out string file_name, bool secondTry = false)
	{
		// Makes sure the instance exists and the texts are loaded before m_GameTexts is read.
		RequestInstance();
	
		if ( text_name.StartsWith("@") )
			text_name = text_name.Substring( 1, text_name.Length - 1 );

		// E.g. "GREETING" with character "X" is looked up as "GREETING_X".
		if ( !string.IsNullOrEmpty(character) )
			text_name = text_name + "_" + character;

		file_name = string.Empty;

		if ( s_Instance.m_TestModeOn == true )
		{
			return "TEST TEXT";
		}

		// A _GPVER key stays when a gamepad is connected and becomes _NOGPVER otherwise; a
		// _NOGPVER key becomes _GPVER when one is connected. On PS3 a _GPVER_PS3 entry is
		// preferred when it exists.
		if ( text_name.Contains("_GPVER") )
		{
			if ( Application.platform == RuntimePlatform.PS3)
			{
				if ( DoesTextExist( text_name.Replace("_GPVER", "_GPVER_PS3") ) )
					text_name = text_name.Replace("_GPVER", "_GPVER_PS3" );
			}
			else
			if ( CGamepadControls.IsGamepadConnected() == false )
			{
				text_name = text_name.Replace("_GPVER", "_NOGPVER" );
			}
		}
		else
		if ( text_name.Contains("_NOGPVER") )
		{
			if ( CGamepadControls.IsGamepadConnected() == true )
			{
				text_name = text_name.Replace("_NOGPVER", "_GPVER" );
			}
		}
		
		int textIdx = 0;

		foreach ( GameTextsStruct gts in s_Instance.m_GameTexts )
		{
			if ( gts.textName == text_name )
			{
				// Random.Range with int arguments excludes the upper bound, so the index is in
				// 0..Count-1.
				textIdx = UnityEngine.Random.Range( 0, gts.text.Count );

				file_name = gts.soundFileName[textIdx];
				return PostProcessText(gts.text[textIdx]);
			}
		}

		// Try case-insensitive
		foreach ( GameTextsStruct gts in s_Instance.m_GameTexts )
		{
			if ( gts.textName.ToUpper() == text_name.ToUpper() )
			{
				textIdx = UnityEngine.Random.Range( 0, gts.text.Count );

				file_name = gts.soundFileName[textIdx];
				return PostProcessText(gts.text[textIdx]);
			}
		}

		// secondTry allows a single retry, so the recursion never goes deeper than two calls.
		if (secondTry == false)
		{
			if ( text_name.EndsWith("_GPVER") )
			{
				// Removes the six characters of "_GPVER"; the next branch removes the eight of
				// "_NOGPVER".
				return GetText( text_name.Substring(0, text_name.Length - 6), string.Empty, out file_name, true);
			}
			else
			if ( text_name.EndsWith("_NOGPVER") )
			{
				return GetText( text_name.Substring(0, text_name.Length - 8), string.Empty, out file_name, true);
			}
			else
			{
				// The retry passes an empty character so the character suffix already in text_name
				// is not added twice.
				return GetText( text_name + "_GPVER", string.Empty, out file_name, true );
			}
		}

		Debug.LogWarning("could not find translation: " + text_name);
		file_name = string.Empty;
		// Returns a readable name rather than null, e.g. "MISSING_KEY" becomes "MISSING KEY".
		return text_name.Replace('_', ' ');
	}

	/// <summary>
	/// Turns literal backslash-n sequences from the XML into line breaks and swaps two colour tags
	/// for others; when CTools.IsDeviceXbox() is true, "gamepad" in any case is replaced while
	/// keeping its case.
	/// </summary>
	private static string PostProcessText( string text )
	{
		if ( CTools.IsDeviceXbox()  && text.ToLower().Contains("gamepad") )
			text = ReplaceAndKeepCase(text, "gamepad", "controller");

		return text.Replace( "\\n", "\n" ).Replace( "[999999]", "[fff2cc]" ).Replace( "[5555ff]", "[ccccff]" );
	}

	/// <summary>
	/// search is used as a regular expression matched without regard to case, and each match is
	/// replaced with replace adjusted to the match's case. For "gamepad" to "controller": "GAMEPAD"
	/// gives "CONTROLLER"; "Gamepad" gives "Controller", since every word starts uppercase and each
	/// word of the replacement is capitalised; "gamepad" gives "controller".
	/// </summary>
	public static string ReplaceAndKeepCase(string input, string search, string replace)
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add(search, replace);

		string result = input;

		foreach (KeyValuePair<string, string> entry in dictionary)
		{
			string key;
			key = entry.Key;
			string value = entry.Value;
		
			result = Regex.Replace(result, key,
                new MatchEvaluator((Match match) =>
                {
                    bool allwordsStartsWithUppercase, allCharsAreUppercase;
                    string matchedKey = match.Value;
                    char[] matchedKeyChars = matchedKey.ToCharArray();
                    var words = matchedKey.Split(' ');

                    bool firstCharUppercase = char.IsUpper(matchedKeyChars[0]);
                    allwordsStartsWithUppercase = words.All(w => char.IsUpper(w[0]) || !char.IsLetter(w[0]));
                    allCharsAreUppercase = matchedKeyChars.All(c => char.IsUpper(c) || !char.IsLetter(c));

                    if (allCharsAreUppercase)
                    {
                        return value.ToUpper();
                    }

                    if (allwordsStartsWithUppercase)
                    {
                        var capitalized = Regex.Replace(value, @"\b\w",
                        (charMatch) => charMatch.Value.ToUpper());

                        return capitalized;
                    }
					
                    // Otherwise only the first character follows the case of the match's first
                    // character; the rest of the replacement keeps its own case.
                    char[] valueChars = value.ToCharArray();
                    valueChars[0] = (!firstCharUppercase) ? char.ToLower(valueChars[0]) : char.ToUpper(valueChars[0]);

                    return new string(valueChars);

                }), RegexOptions.IgnoreCase);
		}
		return result;
	}

	/// <summary>
	/// Exact, case-sensitive name match only, unlike GetText's case-insensitive second pass; needs
	/// an existing instance.
	/// </summary>
	static public bool DoesTextExist( string text_name )
	{
		foreach ( GameTextsStruct gts in s_Instance.m_GameTexts )
		{
			if ( gts.textName == text_name )
			{
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Returns the character attribute of the first entry with this exact name, which is null when
	/// the element had none, or empty when nothing matches.
	/// </summary>
	static public string GetTextSpeaker( string text_name )
	{
		foreach ( GameTextsStruct gts in s_Instance.m_GameTexts )
		{
			if ( gts.textName == text_name )
			{
				return gts.character;
			}
		}
		
		return string.Empty;
	}

	/// <summary>
	/// Ensures the singleton exists and reloads into it; creating the instance already loads the
	/// stored language once before this reload.
	/// </summary>
	static public void InitGameTextsStructSt(string fileSuffix = "")
	{
		CText obj = CText.RequestInstance();
		obj.InitGameTextsStruct(fileSuffix);
	}
	
	/// <summary>
	/// Reads every node of the XML resource and turns each named one into an entry with up to 14
	/// text variants. The list is cleared first, so a reload fully replaces the previous language.
	/// On computers other than PS3, entries with _PC in their name then take the place of their
	/// plain counterparts.
	/// </summary>
	public void InitGameTextsStruct(string fileSuffix = "")
	{
		string text = string.Empty;
		string sound_file = string.Empty;
		
		if ( s_Instance == null )
		{
			Debug.LogError( "CText: no instance!" );
			return;
		}

		Debug.Log( "CText: loading translations (resource: Texts/AT_STRINGS" + fileSuffix + ")" );
	 	// The resource must exist for the given suffix; its bytes are read through an in-memory
	 	// stream.
	 	TextAsset textRes = (TextAsset)Resources.Load("Texts/AT_STRINGS" + fileSuffix, typeof(TextAsset) );
		MemoryStream stream = new MemoryStream(textRes.bytes);
		s_Instance.m_Reader = XmlReader.Create(stream);

		m_GameTexts.Clear();
		
		while ( s_Instance.m_Reader.Read() )
		{
			// Whitespace and text nodes have empty names and are skipped; other nodes, including
			// end tags and the root element, become entries.
			if ( string.IsNullOrEmpty( m_Reader.Name ) )
				continue;

			// Keeps names unique: an earlier entry with this name is dropped so the later node
			// wins; nodes named Texts are exempt.
			RemoveExistingTextEntry(m_Reader.Name);

			GameTextsStruct Texts;
			Texts.text = new List<string>();
			Texts.soundFileName = new List<string>();
			Texts.textName = m_Reader.Name;
			Texts.character = m_Reader.GetAttribute("character");

			// Reads text, text2 up to text14 and stops at the first missing one, so a gap ends the
			// list: text and text3 without text2 keeps only text.
			for ( int i = 1; i < 15; ++i)
			{
				if ( i == 1 )
				{
					text = m_Reader.GetAttribute("text");
					sound_file = m_Reader.GetAttribute("sound_file");
				}
				else
				{
					text = m_Reader.GetAttribute("text" + i);
					sound_file = m_Reader.GetAttribute("sound_file" + i);
				}

				if ( text != null )
				{
					Texts.text.Add( text );
					// Missing sound file names are derived from the entry name: for GREET, variant
					// 1 uses "GREET" and variant 3 uses "GREET_3".
					if ( string.IsNullOrEmpty(sound_file) )
					{
						if ( i > 1 )
							sound_file = Texts.textName + "_" + i;
						else
							sound_file = Texts.textName;
					}

					Texts.soundFileName.Add( sound_file );
				}
				else
				{
					break;
				}
			}

			m_GameTexts.Add( Texts );
		}
		
		m_Reader = null;

		// Check if we're on a PC
 		bool bPC = CTools.PlayedOnComputer() && Application.platform != RuntimePlatform.PS3;
		// PC-specific entries are swapped in only when CTools.PlayedOnComputer() is true and the
		// platform is not PS3.
		if ( bPC == true )
		{
			SwitchPlatformBasedTexts();
		}

		Debug.Log( "CText: translations loaded" );
	}

	private void RemoveExistingTextEntry(string entryName)
	{
		if (string.IsNullOrEmpty(entryName) || entryName == "Texts")
		{
			return;
		}

		foreach (GameTextsStruct gts in m_GameTexts)
		{
			if (gts.textName == entryName)
			{
				m_GameTexts.Remove(gts);
				return;
			}
		}
	}

	/// <summary>
	/// For each entry whose name contains _PC, removes the entries named the same without _PC, then
	/// re-adds the _PC entry under the stripped name at the end of the list. JUMP and JUMP_PC leave
	/// one entry JUMP holding the _PC texts. Every occurrence of _PC in a name is removed, not only
	/// a trailing one.
	/// </summary>
	private void SwitchPlatformBasedTexts()
	{
		// Check if there are any game texts which contains "_PC"
		// then remove the corresponding "no _PC" - equivalents and also the "_PC"-containing ones.

		List<GameTextsStruct> texts_to_delete = new List<GameTextsStruct>();
		List<GameTextsStruct> pc_texts = new List<GameTextsStruct>();
		int switchCount = 0;
		string PCStrSuffix = "_PC";

		for ( int i = 0; i < m_GameTexts.Count; ++i)
		{
			GameTextsStruct gts = m_GameTexts[i];

			// ~ core loop
			if ( gts.textName.Contains( PCStrSuffix ) )
			{
				GameTextsStruct gts2 = m_GameTexts[i];

				// Try to find the non _PC - equivalent
				string gt_nopctext = gts2.textName.Replace( PCStrSuffix, string.Empty );

				foreach ( GameTextsStruct gts3 in m_GameTexts )
				{
					if ( gts3.textName == gt_nopctext )
					{
						texts_to_delete.Add( gts3 );
					}
				}

				pc_texts.Add( m_GameTexts[i] );
			}
			// ~ /core loop
		}

		// Remove all texts which are not X_PC but X_PC is also present.
		for ( int i = 0; i < texts_to_delete.Count; ++i)
		{
			// Collected first and removed here because the list cannot change while the foreach
			// above enumerates it.
			m_GameTexts.Remove( texts_to_delete[i] );
			switchCount++;
		}

		// Copy all _PC texts with names 'myPCText' to 'myText - so that we have only 'myText'. the _PC texts are then removed.
		for ( int i = 0; i < pc_texts.Count; ++i )
		{
			// Built with the stripped name; the text and sound file lists are shared with the
			// removed entry, not copied.
			GameTextsStruct g;
			g.text = pc_texts[i].text;
			g.textName = pc_texts[i].textName.Replace( PCStrSuffix, string.Empty );
			g.soundFileName = pc_texts[i].soundFileName;
			g.character = pc_texts[i].character;
			
			m_GameTexts.Remove( pc_texts[i] );
			m_GameTexts.Add( g );
		}
	}

	/// <summary>
	/// First translates every active label whose text starts with '@'; then every stored label gets
	/// its original '@' text back and is translated again, so labels translated earlier are updated
	/// too. Labels that were destroyed test false under Unity's object comparison, are counted as
	/// ghosts and dropped from the map.
	/// </summary>
	static public void RefreshLabelTexts()
	{
		RequestInstance();

		UILabel[] labels = FindObjectsOfType(typeof(UILabel)) as UILabel[];
		foreach ( UILabel label in labels )
			RefreshLabelText(label);

		int ghosts = 0;
		Dictionary<UILabel, string> cleanedReplacedTexts = new Dictionary<UILabel, string>();
		foreach (KeyValuePair<UILabel, string> keyValue in s_Instance.m_ReplacedTexts)
		{
			if (!keyValue.Key)
			{
				++ghosts;
				continue;
			}
			cleanedReplacedTexts[keyValue.Key] = keyValue.Value;
			// Restoring the key is needed because after the first translation the text no longer
			// starts with '@' and RefreshLabelText would skip it.
			keyValue.Key.text = keyValue.Value;
			RefreshLabelText(keyValue.Key);
		}
		if ( ghosts > 0 )
			Debug.Log("CText: caught "+ghosts+" ghost UI objects while refreshing labels");
		s_Instance.m_ReplacedTexts = cleanedReplacedTexts;
	}

	/// <summary>
	/// Only texts starting with '@' are keys; the original is stored before the text is
	/// overwritten.
	/// </summary>
	static public void RefreshLabelText( UILabel label )
	{
		if ( label.text.Length > 0 && label.text[0] == '@' )
		{
			StoreLabel(label);
			label.text = GetText( label.text.Substring(1) );
			FixTextOverflow(label);
		}
	}

	/// <summary>
	/// Keeps only the first text seen for a label, so a later call with translated text never
	/// overwrites the key; requires an existing instance.
	/// </summary>
	static public void StoreLabel( UILabel label )
	{
		if ( !s_Instance.m_ReplacedTexts.ContainsKey( label ) )
			s_Instance.m_ReplacedTexts.Add( label, label.text );
	}

	static public void FixTextOverflow( UILabel label )
	{
	}
	
	/// <summary>
	/// Same '@' rule as RefreshLabelText for plain strings; anything else, including an empty
	/// string, is returned unchanged.
	/// </summary>
	static public string RefreshString( string txt )
	{
		if ( txt.Length > 0 && txt[0] == '@' )
		{
			return GetText( txt.Substring(1) );
		}
		else
		{
			return txt;
		}
	}

	/// <summary>
	/// Clears only the static reference; the component and its GameObject stay, and the next
	/// RequestInstance creates a new one.
	/// </summary>
	public static void ResetInstance()
	{
		s_Instance = null;
	}

	public static bool IsInited()
	{
		return s_Instance != null;
	}

	/// <summary>
	/// Editor tool that, for each of eight language suffixes, converts a tab-separated source under
	/// ASSETS/RESOURCES/TEXTS/CSV_SOURCES into an XML file in the working directory, encoded as
	/// UTF-16 big-endian. A missing source is logged and skipped. The first row is treated as a
	/// header; each row's first column becomes the element name and the second its text.
	/// </summary>
	public static void ImportCSVtoXML()
	{
		string file_sfx = string.Empty;
		int i = 0;
		string sep_char = ";";

		Debug.ClearDeveloperConsole();

		while (true)
		{
			sep_char = "\t";
			if (i == 0)
				file_sfx = string.Empty;
			else
			if ( i == 1 )
			{
				file_sfx = "_cze";
				sep_char = "\t";
			}
			else 
			if ( i == 2 )
				file_sfx = "_de";
			else
			if ( i == 3 )
				file_sfx = "_fr";
			else
			if ( i == 4 )
				file_sfx = "_it";
			else
			if ( i == 5 )
				file_sfx = "_ru";
			else
			if ( i == 6 )
				file_sfx = "_spa";
			else
			if ( i == 7 )
				file_sfx = "_cn";
			else
				break;

			if ( File.Exists( "ASSETS/RESOURCES/TEXTS/CSV_SOURCES/at_texts" + file_sfx + ".csv" ) == false )
			{
				Debug.LogError( "Can't locate ASSETS/RESOURCES/CSV_SOURCES/at_texts" + file_sfx + ".csv" );
				i++;
				continue;
			}

			Debug.Log("Processing:" + file_sfx);
			StreamReader reader = File.OpenText( "ASSETS/RESOURCES/TEXTS/CSV_SOURCES/at_texts" + file_sfx + ".csv" );
			StreamWriter writer = new StreamWriter( "at_strings" + file_sfx + ".xml", false, Encoding.BigEndianUnicode);
			
			writer.WriteLine("<Texts>");
			
			// Split on '\n' only, so with CRLF files a '\r' stays on the last column; the checks
			// below clear a column that holds only "\r".
			string[] lines = reader.ReadToEnd().Split("\n"[0]); 
			reader.Close();
			for ( int k = 1; k < lines.Length ; k++)
			{
				string[] parts = lines[k].Split( sep_char[0] );
				string theID = parts[0];
				if ( !string.IsNullOrEmpty(theID) )
				{
					string theText = parts[1];
					string theSpeaker = string.Empty;
					string theSpeaker2 = string.Empty;
					string xmlString = string.Empty;
					
					if ( parts.Length > 2 )
						theSpeaker = parts[2];
					if ( parts.Length > 3 )
						theSpeaker2 = parts[3];
						
					// A speaker in the third column matching one of four listed names is moved to
					// the fourth column, which is what becomes the character attribute.
					if ( theSpeaker == "Ian" || theSpeaker == "Marco" || theSpeaker == "Derek" || theSpeaker == "Stan" )
					{
						theSpeaker2 = theSpeaker;
						theSpeaker = string.Empty;
					}
					
					if ( theSpeaker2 == "\r" )
						theSpeaker2 = string.Empty;
					
					if ( theSpeaker == "\r" )
						theSpeaker = string.Empty;
					
					// Text and character are escaped for XML attributes; the third column is not
					// written.
					xmlString = "<" + theID + " text=\"" + System.Security.SecurityElement.Escape(theText) + "\" character=\"" + System.Security.SecurityElement.Escape(theSpeaker2) + "\" comment=\"\" />";

					writer.WriteLine(xmlString);
				}
			}
			
			writer.WriteLine("</Texts>");
			
			writer.Close();
			
			i++;
		}

		Debug.Log("AT Strings imported and saved");
	}

	/// <summary>
	/// Writes the first text variant, character and comment of each node with a non-empty text
	/// attribute in the English resource as semicolon-separated lines; other variants and language
	/// files are not included.
	/// </summary>
	public static void ExportAllTextsToCSV()
	{
	 	TextAsset textRes = (TextAsset)Resources.Load("Texts/AT_STRINGS", typeof(TextAsset) );
	 	if ( textRes == null )
	 	{
			Debug.LogError( "Can't locate RESOURCES/AT_STRINGS.XML"  );
			return;
		}

		MemoryStream stream = new MemoryStream(textRes.bytes);
		XmlTextReader reader = new XmlTextReader(stream);
		// A null resolver stops the reader from fetching external resources referenced by the
		// document.
		reader.XmlResolver = null;
		StreamWriter writer = File.CreateText( "ASSETS/AT_TEXTS_UTF8.CSV" );

		writer.WriteLine( "TEXT ID;TEXT STRING;SAID BY CHAR;COMMENT" );

		
		while ( reader.Read() )
		{
			string theTextID = reader.Name;
			string theTextStr = reader.GetAttribute( "text" );
			string theChar = reader.GetAttribute( "character" );
			string theComment = reader.GetAttribute( "comment" );
			if ( !string.IsNullOrEmpty(theTextStr) )
			{
				writer.WriteLine (theTextID + ";" + theTextStr + ";" + theChar + ";" + theComment );
			}
		}
		
		reader.Close();
		reader = null;

		writer.Close();

		Debug.Log("All AT texts exported to ASSETS/AT_TEXTS.CSV"  );
	}

	/// <summary>
	/// Logs the hierarchy path of every UILabel Unity knows of, inactive ones and assets included,
	/// whose text is non-empty, not numeric, not "TEST TEXT" and without "DEBUG". Labels containing
	/// '@' are skipped when GetText returns anything non-empty.
	/// </summary>
	public static void GetAllLabels()
	{
		UILabel[] labels = Resources.FindObjectsOfTypeAll(typeof(UILabel)) as UILabel[];
		
		for ( int i = 0; i < labels.Length ; i++)
		{
			string objName = string.Empty;
			int dummy = 0;
			
			if ( !string.IsNullOrEmpty(labels[i].text) && labels[i].text != "TEST TEXT" && int.TryParse( labels[i].text, out dummy) == false && labels[i].text.ToUpper().Contains( "DEBUG" ) == false )
			{
				if ( labels[i].text.Contains("@") )
				{
					string str = GetText( labels[i].text );
					if ( !string.IsNullOrEmpty(str) )
					{
						continue;
					}
				}
				
				objName = labels[i].name;
				Transform parent = labels[i].transform.parent;
				// Walks up to the root, building a path such as "Root/Panel/Label".
				while ( parent )
				{
					objName = parent.gameObject.name + "/" + objName;
					parent = parent.parent;
				}
				
				Debug.Log("UILabel #" + i + "/" + labels.Length + " : " + objName + " (" + labels[i].text + ")" );
			}
		}
	}

	/// <summary>
	/// Reads the stored language name, defaulting to ENGLISH; ENGLISH and any unknown name give the
	/// empty suffix, which selects Texts/AT_STRINGS.
	/// </summary>
	public static string GetCurrLangSuffix()
	{
		string currLang = Registry.RestoreString("DefaultPlayer_Prefs_Language", "ENGLISH");
		switch (currLang)
		{
			case "CZECH": return "_cze";
			case "ENGLISH": return string.Empty;
			case "FRENCH": return "_fr";
			case "GERMAN": return "_de";
			case "ITALIAN": return "_it";
			case "RUSSIAN": return "_ru";
			case "SPANISH": return "_spa";
			case "CHINESE": return "_cn";
		}
		return string.Empty;
	}

	/// <summary>
	/// Unlike GetCurrLangSuffix, a missing registry, an unset value or an unknown one falls back to
	/// the system language rather than English, so the built-in table can follow the system
	/// language while the loaded XML is English.
	/// </summary>
	public static SystemLanguage GetCurrLang()
	{
		if (Registry.Instance() == null)
			return Application.systemLanguage;

		string currLang = Registry.RestoreString("DefaultPlayer_Prefs_Language", "UNSET");
		if (currLang.Equals("UNSET"))
			return Application.systemLanguage;

		switch (currLang)
		{
			case "CHINESE": return SystemLanguage.Chinese;
			case "CZECH": return SystemLanguage.Czech;
			case "ENGLISH": return SystemLanguage.English;
			case "FRENCH": return SystemLanguage.French;
			case "GERMAN": return SystemLanguage.German;
			case "ITALIAN": return SystemLanguage.Italian;
			case "RUSSIAN": return SystemLanguage.Russian;
			case "SPANISH": return SystemLanguage.Spanish;
		}
		return Application.systemLanguage;
	}
}
