/*
 * Runs the loading screen: it shows a background and a random hint, frees memory, then picks a
 * scene name from CTransLevelData and loads it. Awake removes any other object named "GUILoader",
 * makes this the static instance and sizes the camera. The static Toggle, IsVisible and
 * DestroyLoader all act through s_Instance. Toggle and DestroyLoader require an instance to exist.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CLoaderScene : MonoBehaviour
{
    public static CLoaderScene s_Instance;
    
    public GameObject           m_Panel;
    public GameObject           m_TriviaText;
    public GameObject           m_Camera;

    public UITexture            m_BcgTexture;
    public string[]             m_LoadingHints;

    public CGUILoadingScreen    m_LoadingScr;

    public UISprite             m_ProgressBarForeground;
    public GameObject           m_ProgressBar;

    private bool m_IsVisible    = false;
    private string m_LoadingMsg;
    private char m_throbber;

    void Awake()
    {
        GameObject existingLoader = GameObject.Find("GUILoader");
        if(existingLoader && existingLoader != this.gameObject)
        {
            GameObject.Destroy(existingLoader);
        }

        s_Instance = this;

        ComputeCameraSize();
    }

    IEnumerator Start()
    {
        CText.RefreshLabelTexts();
        string suffix = CTools.DefaultSceneSuffix();

        m_IsVisible = true;
        // WaitForSeconds uses scaled time, so the 0.7 s wait below only elapses with a non-zero
        // time scale.
        Time.timeScale = 1;

        GameShouter.ReplaceText(CText.GetText("LOADING"), false);

        // Waits one frame, then forces a garbage collection and unloads assets that nothing
        // references.
        yield return null; 
        
        Debug.Log("GC Collect");
        System.GC.Collect();
        Debug.Log("Unloading unused Assets");
        Resources.UnloadUnusedAssets();

        yield return new WaitForSeconds(0.7f);
        
        if (CTools.PlayedOnComputer())
        {
            Cursor.visible = false;
        }

        if (CTransLevelData.s_Instance == null)
        {
            Debug.LogWarning("No CTransLevelData found. LoaderScene doesn't work on its own. Loading first level in list");

            // show tips
            ShowTexts(); 

            // Tries the suffixed starter scene first and then the plain one. If neither can be
            // loaded, it shows an error and yields every frame forever, so nothing is loaded.
            if (!Application.CanStreamedLevelBeLoaded("Scene_Starter" + suffix))
            {
                suffix = string.Empty;

                if (!Application.CanStreamedLevelBeLoaded("Scene_Starter"))
                {
                    GameShouter.SayError(CText.GetText("ERROR")
                        + " (ERR_MISSING_LEVEL)");

                    while (true)
                    {
                        yield return null;
                    }
                }
            }

            Debug.Log("LOADER 2 " + suffix);

            LoadLevel("Scene_Starter" + suffix);
        }
        else
        {
            int level_num = CTransLevelData.GetLevelToLoadIdx();
            int camp_num  = CTransLevelData.GetCampToLoadIdx();

            Debug.Log("loader scene: loading level " + camp_num + "." + level_num);

            string internalLevelName = string.Empty;

            // A value of -1 in either index selects the menu. Camps 101, 102 and 201 map to fixed
            // scenes and ignore level_num. Otherwise, for example camp 3 and level 2, the code
            // uses background "LoadingScreenLevel_3_2" and scene "Scene_3_2".
            if(level_num == -1 || camp_num == -1)
            {
                ShowBackground(true, -1, -1);
                ShowTexts(); 

                // Gives one frame with the background and hint set before the scene load is
                // issued.
                yield return 0;

                // we are loading menu scene (scene starter), no load screen ui
                internalLevelName = "Scene_Starter";
            }
		    else if(camp_num == 101)
		    {
                // tutorial level 1
                ShowBackground(true, 1, 5);
                ShowTexts(); 

                yield return 0;

                internalLevelName = "Scene_Intro";
		    }
		    else if(camp_num == 102)
		    {
			    // cutscene 1
                ShowBackground(true, 1, 1);
                ShowTexts(); 

                yield return 0;

                internalLevelName = "Scene_1_1_Cutscene";
		    }
		    else if(camp_num == 201)
		    {
			    // cutscene 2
                ShowBackground(true, 2, 1);
                ShowTexts(); 

                yield return 0;

                internalLevelName = "Scene_2_1_Cutscene";
		    }
            else
            {
                ShowBackground(true, camp_num, level_num);
                ShowTexts(); 

                yield return 0;

                internalLevelName = "Scene_" + camp_num + "_" + level_num;
            }

            // load the level
            if(Application.CanStreamedLevelBeLoaded(internalLevelName + suffix))
            {
                LoadLevel(internalLevelName + suffix);
            }
			else
			{
                if (Application.CanStreamedLevelBeLoaded(internalLevelName))
                {
                    LoadLevel(internalLevelName);
                    yield break;
                }

                GameShouter.SayError(CText.GetText("ERROR")
                    + " (ERR_MISSING_LEVEL)");

				while(true)
				{
					yield return new WaitForSeconds(1);
				}
			}
        }
    }

    private void ShowTexts()
    {
        // m_LoadingHints holds text keys and must contain at least one entry. Random.Range with
        // int arguments excludes the maximum, so the index stays within 0..Length-1.
        m_TriviaText.GetComponent<UILabel>().text = CText.GetText("LOADING_HINT_PREFIX")
            + CText.GetText(m_LoadingHints[Random.Range(0, m_LoadingHints.Length)])
            + CText.GetText("LOADING_HINT_POSTFIX");
    }

    /// <summary>
    /// Turning off hides the hint and background at once, but m_IsVisible changes only after time
    /// seconds. Turning on does not reactivate those objects.
    /// </summary>
    public static void Toggle(bool state, float time)
    {
        float dur = time;

        // explicit off, turn off
        if (!state)
        {
            s_Instance.m_TriviaText.SetActive(false);
            s_Instance.m_BcgTexture.gameObject.SetActive(false);
        }

        s_Instance.SetIsVis(dur, state);
    }

    private void SetIsVis(float dur, bool state)
    {
        StartCoroutine(SetIsVisCor(dur, state));
    }

    private IEnumerator SetIsVisCor(float dur, bool state)
    {
        yield return new WaitForSeconds(dur);
        m_IsVisible = state;
    }

    public static void DestroyLoader()
    {
        // Clearing s_Instance makes IsVisible return false from now on.
        GameObject.Destroy(s_Instance.gameObject);
        s_Instance = null;
    }

    public static bool IsVisible()
    {
        // Unity's bool conversion is also false for a destroyed instance.
        if (!s_Instance)
        {
            return false;
        }

        return s_Instance.m_IsVisible;
    }  

    private void ComputeCameraSize()
    {
        // Sets the orthographic size to 16:9 divided by the screen aspect. A 16:9 screen gives 1.0
        // and a 4:3 screen gives about 1.333, so narrower screens see more vertically.
        float desiredAspectRatio = 16f / 9f;
        float currentAspectRatio = (float)Screen.width / (float)Screen.height;

        m_Camera.GetComponent<Camera>().orthographicSize = desiredAspectRatio / currentAspectRatio;
    }

    private void ShowBackground(bool show, int campIdx, int lvlIdx)
    {
        if(show)
        {
            m_BcgTexture.enabled = true;

            // If either index is -1, the menu image is used. Resources.Load with "as Texture2D"
            // yields null when no texture has that name.
            if (campIdx == -1 || lvlIdx == -1)
            {
                m_BcgTexture.mainTexture = Resources.Load("Textures/LoadingScreenMenu") as Texture2D;
            }
            else
            {
                m_BcgTexture.mainTexture = Resources.Load("Textures/LoadingScreenLevel_" + campIdx + "_" + lvlIdx) as Texture2D;
            }
        }
        else
        {
            m_BcgTexture.enabled = false;
        }
    }

    public static void LoadLevel(string name)
    {
        // LoadScene with no mode loads the scene in single mode, replacing the scenes currently
        // loaded.
        SceneManager.LoadScene(name);
    }

    public static string GetLoadedLevelName()
    {
        return SceneManager.GetActiveScene().name;
    }
}
