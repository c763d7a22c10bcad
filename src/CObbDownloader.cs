/*
 * Serves as the startup screen. On platforms other than Android it loads the next scene at once.
 * On Android it finds external storage, shows a download prompt while the main expansion file is
 * missing, and once the file exists loads it through the WWW cache and switches scene. OnGUI runs
 * several times per frame, so the boolean flags keep each one-time step from repeating.
 */
using UnityEngine;
using System.Collections;
using System.Xml.Serialization;

public class CObbDownloader : MonoBehaviour
{
    string nextScene = "Scene_Starter";
    string logtxt;
    
    void log(string t)
    {
        // Appends to an in-memory log and also prints to the console.
        logtxt += t + "\n";
        print("MYLOG " + t);
    }

    /// <summary>
    /// One-shot guards for the scene load, the first log with coroutine start, and the file load.
    /// </summary>
    bool loadingStartSceneStarted = false;
    bool alreadyLogged = false;
    bool downloadStarted = false;
    string expPath;

    public Texture2D fetchingObbbackground;
    public Texture2D loadingMMbackground;

    public GUISkin mySkin;

    void OnGUI()
    {
        GUI.skin = mySkin;

        // The flag stops LoadScene being requested again on later OnGUI calls before the scene
        // switches.
        if (Application.platform != RuntimePlatform.Android)
        {
            if (!loadingStartSceneStarted)
            {
                loadingStartSceneStarted = true;
                UnityEngine.SceneManagement.SceneManager.LoadScene(nextScene);
            }
            return;
        }

        GUI.skin = mySkin;

        if (!GooglePlayDownloader.RunningOnAndroid())
        {
            GUI.Label(new Rect(10, 10, Screen.width-10, 20), "Use GooglePlayDownloader only on Android device!");
            return;
        }

        // A null path returns early; the check repeats on the next OnGUI call.
        expPath = GooglePlayDownloader.GetExpansionFilePath();
        if (expPath == null)
        {
            GUI.Label(new Rect(10, 10, Screen.width-10, 20), "External storage is not available!");
            return;
        }
        
        string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
        
        // Runs once: if the file is already present, the load coroutine starts without a button
        // press.
        if (!alreadyLogged)
        {
            alreadyLogged = true;
            log("expPath = " + expPath);
            log("Main = " + mainPath);
            
            if (mainPath != null)
                StartCoroutine(loadLevel());
        }
        
        if (mainPath == null)
        {
            if (fetchingObbbackground)
            {
                GUI.DrawTexture(new Rect(Screen.width * 0.5f - fetchingObbbackground.width * 0.5f, Screen.height * 0.4f - fetchingObbbackground.height * 0.5f, fetchingObbbackground.width, fetchingObbbackground.height), fetchingObbbackground);
            }

            GUI.Label(new Rect(Screen.width *0.5f - 300, Screen.height * 0.7f, 600, 60), "The game needs to download 200MB of game content.\nIt's recommended to use WIFI connection.");

            if (!CTools.IsDeviceAllowed())
            {
                GUI.color = Color.red;
                GUI.Label(new Rect(Screen.width * 0.5f - 300, Screen.height * 0.2f, 800, 300), 
                    "WARNING: Arma Tactics DOES NOT SUPPORT this device (" + SystemInfo.graphicsDeviceName + "/" + SystemInfo.deviceModel + ") at this time.\n\n" +
                    "If you've bought it at Google Play Store uninstall it to get a full refund.");
                GUI.color = Color.white;

            }

            // Each press starts another polling coroutine; the downloadStarted flag lets only the
            // first to find the file load it.
            if (GUI.Button(new Rect(Screen.width * 0.5f - 125, Screen.height * 0.85f - 30, 250, 60), "Start Download"))
            {
                GooglePlayDownloader.FetchOBB();   
                StartCoroutine(loadLevel());
            }
        }
        else
        {
            if (loadingMMbackground)
            {
                // Scales the image to full screen width and keeps its aspect. A 1024x512 image on
                // a 1920-wide screen is drawn 960 high, centered vertically.
                float imgRatio = (float)loadingMMbackground.height / (float)loadingMMbackground.width;

                float logoHeight = Screen.width * imgRatio;
                GUI.DrawTexture(new Rect(0, Screen.height * 0.5f - logoHeight * 0.5f, Screen.width, logoHeight), loadingMMbackground);
            }

            GUI.Label(new Rect(Screen.width * 0.5f - 150, Screen.height * 0.9f, 300, 60), "LOADING. PLEASE WAIT.");
        }
    }
    
    /// <summary>
    /// Polls every half second until the main file path resolves, then loads it once.
    /// </summary>
    protected IEnumerator loadLevel()
    {
        string mainPath;
        do
        {
            yield return new WaitForSeconds(0.5f);
            mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
            log("waiting mainPath " + mainPath);
        } while (mainPath == null);
        
        //  Main file is available
        if (!downloadStarted)
        {
            downloadStarted = true;
            string uri = "file://" + mainPath;
            log("downloading " + uri);
            // Version 0 with a file URI; yielding the WWW waits until loading ends.
            WWW www = WWW.LoadFromCacheOrDownload(uri, 0);
            
            yield return www;
            // On error the message is only logged, and because downloadStarted stays true no later
            // call tries again.
            if (www.error != null)
            {
                log("wwww error " + www.error);
            }
            else
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene(nextScene);
            }
        }
    }
    
}
