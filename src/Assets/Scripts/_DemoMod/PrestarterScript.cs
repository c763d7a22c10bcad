/*
 * Runs the startup sequence as a coroutine: it shows progress text and fits the camera, then waits
 * in turn for game services, login, the Registry and CText, since later steps read from them. It
 * then downloads the autosave. If the Registry says a level was in progress and the save matches
 * that campaign and level, it loads that level directly; every other path ends by loading
 * Scene_Starter and removing this component. QuitGame exposes Application.Quit through a DoIt
 * method.
 */
using UnityEngine;
using System.Collections;

public class PrestarterScript : MonoBehaviour
{
    private UITexture m_BcgTexture;
    private GameObject m_Camera;
    private char m_throbber;

    //-------------------------------------------------------------------------------------//
    public static Unitycoding.UIWidgets.MessageBox messageBox;

    //-------------------------------------------------------------------------------------//
    IEnumerator Start()
    {

        // -- Init MessageBoxMenu --
        messageBox = Unitycoding.UIWidgets.UIUtility.Find<Unitycoding.UIWidgets.MessageBox>("MessageBox");
        
        GameShouter.ReplaceText(CText.GetText("WARMING_UP"), false);
		// Yields one frame so the text is set before the next step runs.
		yield return null;
        
        // The size is scaled so the horizontal view stays fixed: the width in world units is 2 ×
        // size × aspect, which equals 2 × 16/9 for any screen. A 16:9 screen gets a size of 1.0,
        // and a 4:3 screen gets about 1.33 and shows more height.
        float refAspect = 16f / 9f;
        float actAspect = (float)Screen.width / (float)Screen.height;
        
        // GameObject.Find returns null when nothing has that name, so the scene must contain
        // objects named Camera and BcgTexture.
        m_Camera = GameObject.Find("Camera");
        m_Camera.GetComponent<Camera>().orthographicSize = refAspect / actAspect;

        m_BcgTexture = GameObject.Find("BcgTexture").GetComponent<UITexture>();
        m_BcgTexture.enabled = true;
        m_BcgTexture.mainTexture = Resources.Load("Textures/LoadingScreenMenu") as Texture2D;
        
        Debug.Log("PrestarterScript: starting on platform " + Application.platform.ToString());
        
        if (CTools.IsDemo())
        {
            Debug.Log("PrestarterScript: this is a demo version");
        }
        
        GameShouter.ReplaceText(CText.GetText("CONNECTING"), false);
        yield return null;

        Debug.Log("PrestarterScript: starting CGameServicesAbstraction");
        // Requests the services instance only if it is not ready yet, then polls once a frame with
        // no time limit.
        if (!CGameServicesAbstraction.Ready())
        {
            CGameServicesAbstraction.RequestInstance();

            while (!CGameServicesAbstraction.Ready())
            {
                yield return null;
            }
        }

        Debug.Log("PrestarterScript: initial login");
        CGameServicesAbstraction.LogIn();
        // Waits only while login is in progress; any other resulting status lets the startup
        // continue.
        while (CGameServicesAbstraction.GetLoginStatus() == ELoginStatus.LoginInProgress)
        {
            yield return null;
        }
        
        GameShouter.ReplaceText(CText.GetText("SYNCING"), false);
		
        Debug.Log("PrestarterScript: starting Registry");
        // The Registry must be Online before CText starts and before the Registry restore calls
        // further down.
        Registry.RequestInstance().Start();
        while (Registry.GetStatus() != Registry.EStatus.Online)
        {
            yield return null;
        }
        
        Debug.Log("PrestarterScript: starting CText");
        CText.RequestInstance();
        while (!CText.Ready())
        {
            yield return null;
        }
        
        GameShouter.ReplaceText(CText.GetText("RESTORING_GAME_STATE"), false);

        Debug.Log("PrestarterScript: starting CTransLevelData");
        CTransLevelData.RequestInstance();

        //Do not walk away from the game here..
        if (CLoaderScene.GetLoadedLevelName().StartsWith("Scene_Starter"))
        {
            // When this runs inside Scene_Starter itself, the component removes itself and stops
            // before any save handling, so that scene is not loaded again.
            Destroy(this);
            yield break;
        }
        
        bool haveSavedGame = false;
        
        //download autosave file
        while (!CGameServicesAbstraction.StartDownload(EFileId.AUTOSAVE))
        {
            yield return null;
        }

        while (!CGameServicesAbstraction.IsDownloadResolved(EFileId.AUTOSAVE))
        {
            yield return null;
        }
        
        // There are three outcomes: no file ready, a file that passes CLoadGame.IsSavedGameValid,
        // or a file that fails it; only the middle case sets haveSavedGame.
        if (CGameServicesAbstraction.GetDownloadStatus(EFileId.AUTOSAVE) != EDownloadStatus.READY)
        {
            Debug.Log("PrestarterScript: no saved game found");
        }
        else if (CLoadGame.IsSavedGameValid())
        {
            haveSavedGame = true;
            Debug.Log("PrestarterScript: found and loaded a saved game");
        }
        else
        {
            Debug.LogWarning("PrestarterScript: saved game is not valid, ignoring");
        }
        
        if (Registry.RestoreBool("AT_LevelInProgress", false)) 
        {
            // The defaults of -1 make a missing key fail the check below, so resuming needs both
            // indices stored.
            int campIdx = Registry.RestoreInt("AT_CurrentCampaign", -1);
            int levelIdx = Registry.RestoreInt("AT_CurrentLevel", -1);

            if (campIdx >= 0 && levelIdx >= 0)
            {
                // always load saved game state when we have one
                CTransLevelData.SetLoadSavedGameOnInit(haveSavedGame);
                
                if (haveSavedGame)
                {
                    int campIdxFromSave;
                    int levelIdxFromSave;

                    CLoadGame.GetSavedGameLvlInfo(out campIdxFromSave, out levelIdxFromSave);
                    // A save from another level is dropped. For example, if the Registry points at
                    // 1.3 while the save holds 1.2, the warning is shown for five seconds,
                    // haveSavedGame is cleared, and the code falls through to Scene_Starter.
                    if (campIdxFromSave != campIdx
                        || levelIdxFromSave != levelIdx)
                    {
                        Debug.Log("PrestarterScript: saved game campaign/level is outdated, ignoring");
                        GameShouter.ReplaceText(CText.GetText("WARNING_INVALID_SAVE_FILE"), false);
                        
                        //sort of hack - just wait or the user wont see the message
                        yield return new WaitForSeconds(5);
                        haveSavedGame = false;
                        CTransLevelData.SetLoadSavedGameOnInit(false);
                    }
                }

                if (haveSavedGame
                    && campIdx >= 0 && levelIdx >= 0)
                {
                    Debug.Log("PrestarterScript: returning to scene " + campIdx + "." + levelIdx);
                
                    GameShouter.ReplaceText(CText.GetText("RETURNING_TO_GAME"), false);
                    CLevelInit.LoadScene(campIdx, levelIdx);
                    yield break;
                }
            }
        }
        //just continue like normal


        GameShouter.ReplaceText(CText.GetText("RETURNING_TO_GAME"), false);
        // Reached when no level was in progress, when the indices were missing, or when no
        // matching valid save existed.
        CLoaderScene.LoadLevel("Scene_Starter");
        Destroy(this);

    }

}

//-------------------------------------------------------------------------------------//
class QuitGame : MonoBehaviour
{
    /// <summary>
    /// Application.Quit has no effect inside the Unity editor.
    /// </summary>
    public void DoIt()
    {
        Application.Quit();
    }
}

//-------------------------------------------------------------------------------------//
class RestartGameThroughSteam : MonoBehaviour
{
	public void DoIt()
	{
	}
}
