/*
 * Static helpers for a Unity game: platform and device-model checks, screen aspect and orientation
 * handling, navmesh path measuring, UI widget lookups, scene search-and-toggle tools, and physics
 * queries that filter Unity's results. A few static fields cache values that a setter must compute
 * before the matching getter is read. StoreScreenAspect feeds GetScreenAspect and the GUI size
 * lookup, SetInvertScreenFlag feeds ShouldInvertScreen, and CheckForNvidiaShield feeds
 * IsDeviceShield and IsDeviceGoodForEnhGFX. The physics wrappers run Unity's unfiltered query and
 * keep only colliders whose own GameObject has a CPhysicalLayers component that accepts the given
 * mask, so objects without that component never count as hits. Navmesh helpers compute paths over
 * all areas and measure them by summing corner-to-corner segment lengths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Used only through static members; deriving from MonoBehaviour gives those static helpers direct
/// access to FindObjectsOfType and Instantiate.
/// </summary>
public class CTools : MonoBehaviour
{
    private static bool m_AssertRays = false;
    /// <summary>
    /// Running suffix for screenshot file names. It only grows during a session, because
    /// TakeScreenshot increments it until the resulting file name does not yet exist on disk.
    /// </summary>
    private static int s_ScreenshotCount = 0;
    public enum EScreenAspect { ASPECT_16_9, ASPECT_4_3, ASPECT_3_2}
    /// <summary>
    /// Dupe counters and the list of names already seen, filled by CheckNameDupe. CheckForNameDupes
    /// resets all three at the start of each pass, so they always describe the last pass only.
    /// </summary>
    private static int s_DupeCount = 0;
    private static int s_DupesFixed = 0;
    private static List<string> s_DupeCheckList = new List<string>();
    /// <summary>
    /// Cached result of CheckForNvidiaShield; it stays false until that method has been called.
    /// </summary>
    private static bool s_IsDeviceShield = false;
    /// <summary>
    /// Cached result of SetInvertScreenFlag; it stays false until that method has been called.
    /// </summary>
    private static bool s_ShouldInvertScreen = false;
    /// <summary>
    /// Written by StoreScreenAspect. Before the first call it holds the enum default, ASPECT_16_9,
    /// the first member.
    /// </summary>
    private static EScreenAspect s_ScreenAspect;

		private static int times_run = 0;
           
    /// <summary>
    /// The camera argument is never read; the result is the full screen width in pixels, not a
    /// camera viewport width.
    /// </summary>
    public static float GetScreenWidth(Camera camera)
    {
        return Screen.width;
    }

    /// <summary>
    /// As with the width, the camera argument is ignored and the full screen height is returned.
    /// </summary>
    public static float GetScreenHeight(Camera camera)
    {
        return Screen.height;
    }

    public static EScreenAspect GetScreenAspect()
    {
        return s_ScreenAspect;
    }

    /// <summary>
    /// Computer platforms, the editor included, get 1.25 whatever the aspect. Other devices take
    /// the size from the stored aspect: 1.12 for 3:2, 1.25 for 4:3, and the 1.0 default for 16:9
    /// because that case has no branch. The result is only meaningful after StoreScreenAspect has
    /// run.
    /// </summary>
    public static float GetGUIOrtographicsSizeByPlatformAndAspect()
    {
        float size = 1.0f;

        if ( PlayedOnComputer() )
        {
            size = 1.25f;
        }
        else
        {
            switch( GetScreenAspect() )
            {
                case EScreenAspect.ASPECT_3_2:
                    size = 1.12f;
                    break;

                case EScreenAspect.ASPECT_4_3:
                    size = 1.25f;
                    break;
            }
        }

        return size;
    }

    /// <summary>
    /// Evaluates the device model again on each call instead of reading the flag cached by
    /// SetInvertScreenFlag.
    /// </summary>
    public static void InvertScreenModeCheck()
    {
        if ( ScreenNeedsInversion() )
        {
            InvertScreen();
        }
    }

    public static void SetInvertScreenFlag()
    {
        s_ShouldInvertScreen = ScreenNeedsInversion();
    }

    public static bool ShouldInvertScreen()
    {
        return s_ShouldInvertScreen;
    }

    /// <summary>
    /// True only when the uppercased model string contains either of the first two markers and none
    /// of the four listed model codes. Every model that matches neither first marker gets false.
    /// All matching is by case-insensitive substring, done through ToUpper.
    /// </summary>
    public static bool ScreenNeedsInversion()
    {
        if (SystemInfo.deviceModel.ToUpper().Contains("KINDLE") || SystemInfo.deviceModel.ToUpper().Contains("AMAZON"))
        {
            if(SystemInfo.deviceModel.ToUpper().Contains("KFOT") || SystemInfo.deviceModel.ToUpper().Contains("KFTT") ||
               SystemInfo.deviceModel.ToUpper().Contains("KFJWI") || SystemInfo.deviceModel.ToUpper().Contains("KFJWA"))
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        else
        {
            return false;
        }
    }
    //-----------------------------------------------------------------------------
    public static bool IsAmazonDevice()
    {
        return (SystemInfo.deviceModel.ToUpper().Contains("KINDLE") || SystemInfo.deviceModel.ToUpper().Contains("AMAZON"));
    }
    //-----------------------------------------------------------------------------
    public static bool IsAmazonStreamingBox()
    {
        // A model string that contains both markers counts for IsAmazonDevice but not here,
        // because the second test requires the first marker to be absent.
        return ( SystemInfo.deviceModel.ToUpper().Contains("AMAZON") && !SystemInfo.deviceModel.ToUpper().Contains("KINDLE") );
    }
    //-----------------------------------------------------------------------------
    public static void InvertScreen()
    {
        // Swaps between the two landscape orientations only when the physical device orientation
        // and the current screen orientation agree. Any other pair, such as portrait or face up,
        // leaves the screen unchanged. A second call right after a swap does nothing, because the
        // screen orientation then no longer matches the device orientation.
        if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft && Screen.orientation == ScreenOrientation.LandscapeLeft)
        {
            Screen.orientation = ScreenOrientation.LandscapeRight;
        }
        else if (Input.deviceOrientation == DeviceOrientation.LandscapeRight && Screen.orientation == ScreenOrientation.LandscapeRight)
        {
            Screen.orientation = ScreenOrientation.LandscapeLeft;
        }
    }

    public static void StoreScreenAspect()
    {
        // Worked buckets: 1024x768 gives 1.333, inside the open range (1.30, 1.40), so 4:3.
        // 960x640 gives 1.5, so 3:2, and exactly 1.40 also counts as 3:2. 1920x1080 gives 1.778
        // and falls through to 16:9, as does any ratio at or below 1.30, portrait screens
        // included.
        float aspect = (float)Screen.width / (float)Screen.height;

        if (aspect > 1.30f && aspect < 1.40f)
        {
            s_ScreenAspect = EScreenAspect.ASPECT_4_3;
        }
        else if (aspect >= 1.40f && aspect < 1.55f)
        {
            s_ScreenAspect = EScreenAspect.ASPECT_3_2;
        }
        else
        {
            s_ScreenAspect = EScreenAspect.ASPECT_16_9;
        }
    }

    public static bool IsMobilePlatform()
    {
        return (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer);
    }

    public static bool IsDeviceAllowed()
    {
        bool allow = true;
        return allow;
    }

    public static bool IsDemo()
    {
        // A demo is recognised by what is missing: true only when neither the standard nor the _PC
        // variant of the first level scene can be loaded from the build.
        return (!Application.CanStreamedLevelBeLoaded("Scene_1_1") && !Application.CanStreamedLevelBeLoaded("Scene_1_1_PC"));
    }

    public static string GetStoredBundleId()
    {
        // Returns the BundleId text asset exactly as stored, with no trimming of whitespace or
        // newlines. A missing asset is logged and replaced by a fixed fallback identifier.
        TextAsset txt = ( TextAsset )Resources.Load("BundleId", typeof( TextAsset ) );
        if ( txt == null )
        {
            Debug.Log( "ERROR: bundle id file not found!" );
            return "com.telvirix.at";
        }
        return txt.text;
    }

    public static string GetVersionNumFromFile()
    {
        // Same Resources lookup as GetStoredBundleId, but a missing BuildNum asset gives an empty
        // string and writes no log.
        TextAsset txt = ( TextAsset )Resources.Load( "BuildNum", typeof( TextAsset ) );
        if ( txt == null )
        {
            return string.Empty;
        }
        return txt.text;
    }

    public static bool AllowButtonFocus()
    {
        bool allowFocus = false;

        // Focus is on when a gamepad is connected, when gamepads are disallowed altogether, or on
        // the listed desktop, web and WSA ARM platforms. A touch device with no gamepad attached
        // gets false.
        if ( CGamepadControls.IsGamepadConnected() ||
             !CGamepadControls.s_GamepadAllowed ||
             Application.platform == RuntimePlatform.WSAPlayerARM ||
             Application.platform == RuntimePlatform.WindowsPlayer ||
             Application.platform == RuntimePlatform.LinuxPlayer ||
             Application.platform == RuntimePlatform.OSXPlayer ||
             Application.platform == RuntimePlatform.OSXWebPlayer ||
             Application.platform == RuntimePlatform.WindowsWebPlayer )
        {
            allowFocus = true;
        }

        return allowFocus;
    }

    public static string DefaultSceneSuffix()
    {
        // This suffix picks the computer variant of a scene, matching the _PC scene name that
        // IsDemo probes. WSA players get the empty suffix even though PlayedOnComputer is true for
        // them.
        if ( PlayedOnComputerButNotWSA() )
            return "_PC";

        if ( Application.platform == RuntimePlatform.PS3 )
            return "_PC";

        return string.Empty;
    }

    public static bool PlayedOnComputer()
    {
        // Desktop players, web players, the listed consoles and all three WSA players count as
        // computer. So does the editor, whatever target platform it is set to.
        return (Application.platform == RuntimePlatform.WindowsPlayer ||
                Application.platform == RuntimePlatform.LinuxPlayer ||
                Application.platform == RuntimePlatform.OSXPlayer ||
                Application.platform == RuntimePlatform.PS3 ||
                Application.platform == RuntimePlatform.OSXWebPlayer ||
                Application.platform == RuntimePlatform.XboxOne ||
                Application.platform == RuntimePlatform.WindowsWebPlayer ||
                Application.platform == RuntimePlatform.WSAPlayerARM ||
                Application.platform == RuntimePlatform.WSAPlayerX86 ||
                Application.platform == RuntimePlatform.WSAPlayerX64 ||
                Application.isEditor);
    }

    public static bool PlayedOnComputerButNotWSA()
    {
        // The same set as PlayedOnComputer minus the three WSA players; DefaultSceneSuffix and
        // IsDeviceGoodForEnhGFX depend on this narrower set.
        return ( Application.platform == RuntimePlatform.WindowsPlayer ||
            Application.platform == RuntimePlatform.LinuxPlayer ||
            Application.platform == RuntimePlatform.OSXPlayer ||
            Application.platform == RuntimePlatform.PS3 ||
            Application.platform == RuntimePlatform.OSXWebPlayer ||
            Application.platform == RuntimePlatform.XboxOne ||
            Application.platform == RuntimePlatform.WindowsWebPlayer ||
                Application.isEditor );
    }

    

    public static bool IsDeviceGoodForEnhGFX()
    {
        // Non-WSA computer platforms always qualify. The cached flag and the name checks below
        // only matter for other devices, which otherwise fall through to false.
        if ( PlayedOnComputerButNotWSA() )
            return true;
        if ( IsDeviceShield() )
            return true;
        // TEGRA 4 tablets and devices with Tegra 4 goes here.
        if ( SystemInfo.deviceModel.ToUpper().Contains( "DALMORE" ) || SystemInfo.deviceModel.ToUpper().Contains( "SHIELD" ) ||
            SystemInfo.deviceModel.ToUpper().Contains( "TEGRA 4" ) || SystemInfo.graphicsDeviceName.ToUpper().Contains( "TEGRA 4" ) )
        {
            return true;
        }

        return false;
    }

    public static void DisableAllScripts()
    {
        // FindObjectsOfType returns only scripts on active objects, so scripts on inactive objects
        // keep their enabled state. The truthiness test below skips entries that have already been
        // destroyed.
        UnityEngine.Object[] scripts = FindObjectsOfType( typeof( MonoBehaviour ) );
        foreach ( MonoBehaviour script in scripts )
        {
            if ( script )
            {
                script.enabled = false;
            }
        }
    }

    public static void CheckForNvidiaShield()
    {
        // Must run before IsDeviceShield or IsDeviceGoodForEnhGFX read the cached flag; until then
        // both see false.
        s_IsDeviceShield = SystemInfo.deviceModel.ToUpper().Contains( "SHIELD" );
    }

    public static bool IsDeviceShield()
    {
        return s_IsDeviceShield;
    }

    public static string GetInternLevelName()
    {
        // The initial value is overwritten on every path. Bootcamp levels split on the level mode,
        // while any other level gives Lvl_<campaign>_<level>, so campaign 2 level 5 yields
        // Lvl_2_5.
        string levelName = "Lvl_Unknown";
        if ( CLevelInit.IsLevelBootcamp() )
        {
            if ( CTransLevelData.GetLevelMode() == CTransLevelData.ELevelMode.BASIC_TUTORIAL )
            {
                levelName = "Lvl_BootCamp_Tutorial";
            }
            else
            {
                levelName = "Lvl_BootCamp_GetXP";
            }
        }
        else
        {
            levelName = "Lvl_" + CLevelInit.GetCurrCampaignIdx() + "_" + CLevelInit.GetCurrLevelIdx();
        }
        return levelName;
    }

    public static void ShowAllMaterials()
    {
        // Resources.FindObjectsOfTypeAll also returns inactive objects and loaded assets, not only
        // objects in the open scene. Only objects with an enabled Renderer are logged, and shaders
        // whose name contains Unlit_Static are skipped.
        object[] objs = Resources.FindObjectsOfTypeAll( typeof( GameObject ) );

        foreach ( object obj in objs )
        {
            GameObject go = ( GameObject )obj;

            if ( go.GetComponent<Renderer>() && go.GetComponent<Renderer>().enabled )
            {
                string shaderName = go.GetComponent<Renderer>().material.shader.name;

                // we don't want to see them!
                if ( shaderName.Contains( "Unlit_Static" ) )
                    continue;

                Debug.Log( string.Empty + shaderName + " -  " + go.name );
            }
        }
    }

    public static bool IsPointOnNavMesh( Vector3 pos, bool strict_rules = false )
    {
        // The same radius serves as the search range and the acceptance threshold. The nearest
        // navmesh point must lie strictly closer than 0.45, or 0.25 with strict_rules.
        float tolerance = 0.45f;

        if ( strict_rules )
            tolerance = 0.25f;

        NavMeshHit closestHit;
        NavMesh.SamplePosition( pos, out closestHit, tolerance, NavMesh.AllAreas );

        return Vector3.Distance( closestHit.position, pos ) < tolerance;
    }

    public static bool GetPointOnPathAtDistance(Vector3 startPoint, Vector3 endPoint, float distance, out Vector3 resPoint)
    {
        // Returns the point reached after walking distance units along the navmesh path from
        // startPoint. It fails when no path can be calculated, when the path has fewer than two
        // corners, or when the total length is below distance. A distance of 0 yields the first
        // corner.
        resPoint = Vector3.zero;

        NavMeshPath path = new NavMeshPath();

        if (!NavMesh.CalculatePath(startPoint, endPoint, NavMesh.AllAreas, path))
        {
            return false;
        }

        if (path.corners.Length < 2)
        {
            // path too short
            return false;
        }

        float pathLength = 0.0f;

        // summarize path
        int i;
        // First pass: the total path length, used to reject targets lying beyond the end of the
        // path.
        for (i = 0; i < path.corners.Length - 1; ++i)
        {
            pathLength += (path.corners[i + 1] - path.corners[i]).magnitude;
        }

        if (pathLength < distance)
        {
            // path too short
            return false;
        }

        // Starting value only; the walk below replaces it on the segment where the running length
        // first reaches distance.
        resPoint = path.corners[1];

        // summarize path
        float currLength = 0.0f;
        float length;
        for (i = 0; i < path.corners.Length - 1; ++i )
        {
            length = (path.corners[i + 1] - path.corners[i]).magnitude;
            currLength += length;
            if (currLength >= distance)
            {
                // d is how far into the current segment the target lies. For corners (0,0,0),
                // (3,0,0), (3,0,4) and distance 5, the first segment brings currLength to 3. The
                // second brings it to 7, so d = 5 - 3 = 2 along (0,0,1), giving (3,0,2).
                float d = distance - (currLength - length);
                Vector3 dir = (path.corners[i + 1] - path.corners[i]).normalized;
                resPoint = path.corners[i] + (dir * d);

                break;
            }
        }

        return true;
    }

    public static Vector3 GetClosestNavMeshPoint(Vector3 origin, float max_dist = 5.0f)
    {
        NavMeshHit hit;
        // The search radius is half a unit larger than max_dist, so a point found just above the
        // surface is not lost to the vertical offset.
        bool found = NavMesh.SamplePosition( origin, out hit, max_dist + 0.5f, NavMesh.AllAreas );
        if ( !found )
        {
            return Vector3.zero;
        }

        // set pos on navmesh height
        origin.y = hit.position.y;
        if ( Vector3.Distance( origin, hit.position ) < max_dist )
        {
            return hit.position;
        }

        // Vector3.zero means both "nothing found" and "too far"; callers cannot tell either apart
        // from a real point at the world origin.
        return Vector3.zero;
    }

    public static bool IsSpotCharFree( Vector3 pos, GameObject ignore_char, float radius = 1.0f, GameObject ignore_char2 = null )
    {
        // Uses the filtered OverlapSphere below, so only colliders whose object carries
        // CPhysicalLayers are checked. GetComponent looks only at the collider's own object, so a
        // collider on a character's child object does not block the spot.
        Collider[] hitColliders = OverlapSphere( pos, radius );
        foreach ( Collider collider in hitColliders )
        {
            if ( collider.gameObject.GetComponent<CCharacter>() != null &&
                collider.gameObject != ignore_char
                && collider.gameObject != ignore_char2)
            {
                return false;
            }
        }

        return true;
    }

    public static Vector3 GetPathLastFragmentDirection( Vector3 pathStartPos, Vector3 pathEndPos )
    {
        NavMeshPath path = new NavMeshPath();
        if ( !NavMesh.CalculatePath( pathStartPos, pathEndPos, NavMesh.AllAreas, path ) )
            return Vector3.zero;

        if ( path.status != NavMeshPathStatus.PathComplete )
            return Vector3.zero;

        // Returns the last leg of the path, from the second-to-last corner to the end point,
        // unnormalized; its length equals that leg's length. Any failed or partial path gives
        // Vector3.zero.
        Vector3 farEnd = path.corners[path.corners.Length - 2];
        Vector3 nearEnd = path.corners[path.corners.Length - 1];

        return nearEnd - farEnd;
    }

    public static float GetPathDistance( NavMeshPath path )
    {
        // -1 marks a partial or invalid path, so callers can tell it apart from a zero-length
        // path.
        if ( path.status != NavMeshPathStatus.PathComplete )
            return -1.0f;

        float travelDistance = 0.0f;

        for ( int i = 0; i < path.corners.Length - 1; ++i )
        {
            travelDistance += ( path.corners[i + 1] - path.corners[i] ).magnitude;
        }

        return travelDistance;
    }

    public static float GetPathDistance( Vector3 startPoint, Vector3 endPoint )
    {
        NavMeshPath path = new NavMeshPath();
        // -1 when CalculatePath fails outright; the overload above also returns -1 for partial
        // paths.
        if ( !NavMesh.CalculatePath( startPoint, endPoint, NavMesh.AllAreas, path ) )
        {
            return -1.0f;
        }

        return GetPathDistance( path );
    }

    public static bool CanStealthKill( CCharacter attacker, CCharacter target )
    {
        NavMeshPath path = new NavMeshPath();
        NavMesh.CalculatePath( attacker.gameObject.transform.position, target.gameObject.transform.position, NavMesh.AllAreas, path );

        float travelDistance = 0.0f;
        Vector3 prevCorner = Vector3.zero;

        // Adds the squared length of each segment and compares the total with CCharacterManager's
        // squared activation distance. The Vector3.zero starting value of prevCorner means the
        // first corner only seeds the walk.
        foreach ( Vector3 corner in path.corners )
        {
            if ( prevCorner != Vector3.zero )
                travelDistance += ( prevCorner - corner ).sqrMagnitude;
            prevCorner = corner;
        }

        if ( travelDistance < CCharacterManager.GetActivateStKillSqrDist() )
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Sums segment lengths up to and including corner lastCornerIndex. The default -1 never
    /// matches, so the whole path is measured. For example, 2 stops after adding segments 0-1 and
    /// 1-2.
    /// </summary>
    public static float GetPathLength(NavMeshPath path, int lastCornerIndex = -1)
    {
        Vector3 prevCorner = Vector3.zero;

        float summDist = 0.0f;

        int i = 0;
        foreach (Vector3 corner in path.corners)
        {
            if (prevCorner != Vector3.zero)
                summDist += (prevCorner - corner).magnitude;
            prevCorner = corner;

            if (lastCornerIndex == i)
                break;

            ++i;
        }

        return summDist;
    }

    /// <summary>
    /// Applies the layer depth-first to the whole transform subtree. A null object is ignored.
    /// </summary>
    public static void SetLayerRecursively( GameObject obj, int newLayer )
    {
        if ( null == obj )
        {
            return;
        }

        obj.layer = newLayer;

        foreach ( Transform child in obj.transform )
        {
            if ( null == child )
            {
                continue;
            }
            SetLayerRecursively( child.gameObject, newLayer );
        }
    }

    /// <summary>
    /// The kill position is the target's own position. can_get_there becomes true only when no
    /// character other than the target and the attacker has a filtered collider within 0.5 units. A
    /// null target, or an occupied spot, gives Vector3.zero with can_get_there false. attacker must
    /// not be null, because its gameObject is read.
    /// </summary>
    public static Vector3 GetStealthKillPos(CCharacter target_char, out bool can_get_there, CCharacter attacker)
    {
        can_get_there = false;

        if ( target_char == null )
        {
            return Vector3.zero;
        }

        Vector3 main_pos = target_char.gameObject.transform.position;

        if( !IsSpotCharFree( main_pos, target_char.gameObject, 0.5f, attacker.gameObject ) )
        {
            return Vector3.zero;
        }

        can_get_there = true;
        return main_pos;
    }

    /// <summary>
    /// Instantiates a Resources prefab, or makes an empty object when path is empty, then renames
    /// it to go_name. When parent_name is given, the new object is parented under the object with
    /// that name. A missing parent is created by a recursive call without a parent, so it becomes a
    /// new root object.
    /// </summary>
    public static GameObject CreateGOFromRes( string path, string go_name, string parent_name = "" )
    {
        GameObject res_go;
        if ( path != string.Empty )
        {
            // The as-cast gives null when the loaded asset is not a GameObject, which leads to the
            // error branch below.
            res_go = Instantiate( Resources.Load( path ) ) as GameObject;
        }
        else
        {
            res_go = new GameObject( string.Empty );
        }

        if ( res_go == null )
        {
            Debug.LogError( "Could not instantiate: " + path );
            return null;
        }
        Debug.Log( "instantiated: " + ( ( path == string.Empty ) ? "(empty GO)" : path ) + " as '" + go_name + "'" + ( ( parent_name == string.Empty ) ? "" : " under '" + parent_name + "'" ) );
        res_go.name = go_name;
        if ( parent_name != string.Empty )
        {
            // GameObject.Find sees only active objects, so an inactive object with this name is
            // not reused and a second one is created.
            GameObject parent_go = GameObject.Find( parent_name );
            if ( parent_go == null )
            {
                parent_go = CreateGOFromRes( string.Empty, parent_name );
            }
            if ( parent_go != null )
            {
                res_go.transform.parent = parent_go.transform;
            }
        }
        return res_go;
    }

    public static bool CanGetToPos( NavMeshAgent agent, Vector3 pos )
    {
        // A null agent falls back to the navmesh agent of the active character.
        if ( agent == null )
        {
            agent = CCharacterManager.GetActiveChar().GetMovementComponent().GetNavmeshAgent();
        }
        NavMeshPath path = new NavMeshPath();
        agent.CalculatePath( pos, path );
        // Only a complete path counts; a partial path that stops short of pos gives false.
        return path.status == NavMeshPathStatus.PathComplete;
    }

    public static Vector3 GetRandomReachablePos( NavMeshAgent agent, Vector3 start_pos, float min_dist, float max_dist )
    {
        Vector3 tmp_pos;
        Vector3 projectPos = Vector3.zero;

        // Tries up to 100 random points on the XZ plane at start_pos height and returns the first
        // one CanGetToPos accepts. The offset is a point inside the unit circle scaled by a random
        // factor in [min_dist, max_dist], so its length can be anywhere from 0 to max_dist.
        for (int retries = 0; retries < 100; ++retries)
        {
            Vector2 newPosOnCircle = UnityEngine.Random.insideUnitCircle * UnityEngine.Random.Range( min_dist, max_dist );
            Vector3 randomCirclePoint = new Vector3( newPosOnCircle.x, 0.0f, newPosOnCircle.y );
            tmp_pos = start_pos + randomCirclePoint;
            if ( CanGetToPos( agent, tmp_pos ) )
            {
                return tmp_pos;
            }
            // If every try fails, the result is the navmesh projection of the last candidate.
            // GetClosestNavMeshPoint's default 5-unit limit makes that Vector3.zero when nothing
            // is close enough.
            projectPos = GetClosestNavMeshPoint( tmp_pos );
        }

        // return as default
        return projectPos;
    }

    public static int GetFreeCharIdx( string name )
    {
        GameObject go = null;
        // Returns the lowest i from 1 to 999 for which no active object is named name+i. With
        // Enemy1 and Enemy2 present and Enemy3 absent, it returns 3. The result is -1 when all 999
        // names are taken, and names used only by inactive objects count as free.
        for ( int i = 1; i < 1000; i++ )
        {
            go = GameObject.Find( name + i );
            if ( go == null )
            {
                return i;
            }
        }
        return -1;
    }

    //----------------------------------
    public static void ChangeButtonIconTexture( GameObject go, string new_tex_name )
    {
        // The object must have a direct child named exactly Icon.
        GameObject icon_go = go.transform.Find( "Icon" ).gameObject;
        ChangeSpriteTexture( icon_go, new_tex_name );
    }

    //-----------------------------------
    public static bool ChangeSpriteTexture( GameObject go, string new_tex_name )
    {
        if ( go == null )
        {
            return false;
        }
        // A UISprite is searched first on go and then on its direct children, and the first match
        // wins. Only when none is found does the same search run for UISlicedSprite. Grandchildren
        // are never searched.
        UISprite bmp = go.GetComponent<UISprite>();
        if ( bmp == null )
        {
            foreach ( Transform child in go.transform )
            {
                bmp = child.gameObject.GetComponent<UISprite>();
                if ( bmp != null )
                {
                    break;
                }
            }
        }
        if ( bmp != null )
        {
            if ( new_tex_name == string.Empty )
            {
                // An empty name maps to the empty_tile sprite instead of an empty sprite name.
                bmp.spriteName = "empty_tile";
            }
            else
            {
                bmp.spriteName = new_tex_name;
            }
            return true;
        }

        UISlicedSprite slice = go.GetComponent<UISlicedSprite>();
        if ( slice == null )
        {
            foreach ( Transform child in go.transform )
            {
                slice = child.gameObject.GetComponent<UISlicedSprite>();
                if ( slice != null )
                {
                    break;
                }
            }
        }
        if ( slice != null )
        {
            if ( new_tex_name == string.Empty )
            {
                slice.spriteName = "empty_tile";
            }
            else
            {
                slice.spriteName = new_tex_name;
            }
            return true;
        }
        // Reached only when neither widget type exists on go or any direct child.
        return false;
    }

    //-----------------------------------

    public static UILabel FindLabel( GameObject button )
    {
        // A null or destroyed button gives null. The search covers the button itself and then its
        // direct children, and the first label found wins.
        if ( !button)
        {
            return null;
        }
        UILabel lb = button.GetComponent<UILabel>();
        if ( lb == null )
        {
            foreach ( Transform child in button.transform )
            {
                lb = child.gameObject.GetComponent<UILabel>();
                if ( lb != null )
                {
                    break;
                }
            }
        }

        return lb;
    }

    //-----------------------------------
    public static bool SetButtonLabel( GameObject button, string text, Color new_color, UILabel.Effect effect )
    {
        UILabel lb = FindLabel( button );
        if ( lb == null )
        {
            return false;
        }
        // Color and effect are set before the text. The method returns false without touching
        // anything when no label is found.
        lb.color = new_color;
        lb.effectStyle = effect;
        lb.text = text;
        return true;
    }

    //-----------------------------------
    public static GameObject GetGOContainText( GameObject parent_go, string name_str, bool include_inactive = false )
    {
        // Matching is a case-sensitive substring test, searched two levels deep. parent_go matches
        // regardless of its active state. Each child is tested in order, and then its own
        // children. Inactive matches are skipped unless include_inactive is set, and deeper
        // descendants are never searched.
        if ( parent_go.name.Contains( name_str ) )
        {
            return parent_go;
        }
        foreach ( Transform child in parent_go.transform )
        {
            if ( child.name.Contains( name_str ) )
            {
                if ( child.gameObject.activeInHierarchy || include_inactive )
                {
                    return child.gameObject;
                }
            }

            foreach ( Transform granchild in child )
            {
                if ( granchild.name.Contains( name_str ) )
                {
                    if ( granchild.gameObject.activeInHierarchy || include_inactive )
                    {
                        return granchild.gameObject;
                    }
                }
            }
        }
        return null;
    }

    public static string GetColorStringForColor( Color color )
    {
        // Produces a bracketed hex RGB tag and drops alpha. Each channel is truncated, so r=1,
        // g=0.5, b=0 gives 255, 127, 0 and the string [FF7F00].
        string res = "[";
        res += ( ( int )( color.r * 255.0f ) ).ToString( "X2" );
        res += ( ( int )( color.g * 255.0f ) ).ToString( "X2" );   
        res += ( ( int )( color.b * 255.0f ) ).ToString( "X2" );   
        res += "]";

        return res;
    }
    //-----------------------------------
    public static void ScaleNGUIBitmap( GameObject image_go, Vector2 size )
    {
        // Writes localScale (x, y, 1) on image_go when it has the UISprite itself, otherwise on
        // the first direct child that has one. Nothing changes when neither has one.
        UISprite sprite = image_go.GetComponent<UISprite>();
        if ( sprite == null )
        {
            foreach ( Transform child in image_go.transform )
            {
                sprite = child.gameObject.GetComponent<UISprite>();
                if ( sprite != null )
                {
                    child.localScale = new Vector3(size.x, size.y, 1.0f );
                    break;
                }
            }
        }
        else
        {
            image_go.transform.localScale = new Vector3(size.x, size.y, 1.0f );
        }
    }

    //--------------------------------
    // Recursively search for retrieve character from game object or its parents.
    public static CCharacter GetGOParentCharacter( GameObject go )
    {
        // The loop climbs from go itself until an object has a CCharacter or the root is reached.
        // The result is null when no ancestor has one, and go must not be null.
        for ( ; go.GetComponent<CCharacter>() == null && go.transform.parent != null; go = go.transform.parent.gameObject );
        return go.GetComponent<CCharacter>();
    }


    //--------------------------------
    // makes impossible for HZ colliders to be detected as obstacles by character
    public static void EnableHitZoneCollidersAlongRay( Vector3 origin, Vector3 direction, float dist, CCharacter ignore_char )
    {
        // Unity's own CheckSphere is used here, not the filtered wrapper below. So any collider
        // within 0.1 of origin triggers the proximity step, in which characters other than
        // ignore_char within 2 units get their colliders toggled.
        if ( Physics.CheckSphere( origin, 0.1f ) )
        {
            CCharacter[] all_characters = ( CCharacter[] )FindObjectsOfType( typeof( CCharacter ) );

            // toggle all character colliders near trajectory move
            foreach ( CCharacter c in all_characters )
            {
                if ( c != ignore_char && Vector3.SqrMagnitude( c.GetTransform().position - origin ) < 2 * 2 )
                {
                    CCharacterManager.ToggleCharColliders( c, false, true );
                }
            }
        }

        {
            // Second step, run unconditionally: every character whose own collider object lies on
            // the ray within dist gets the same ToggleCharColliders call, except ignore_char.
            RaycastHit[] hits = Physics.RaycastAll( origin, direction, dist );
            for ( int i = 0; i < hits.Length; ++i )
            {
                CCharacter hit_char = hits[i].collider.gameObject.GetComponent<CCharacter>();
                if ( hit_char != null && hit_char != ignore_char )
                {
                    CCharacterManager.ToggleCharColliders( hit_char, false, true );
                }
            }
        }
    }

    public static bool GetFirstContactBelow( Vector3 pos, out Vector3 hit_pos )
    {
        hit_pos = Vector3.zero;

        RaycastHit hit;
        // Linecast runs 10 units straight down and uses Unity's unfiltered query, so any collider
        // counts. hit_pos stays zero when nothing is hit.
        bool result = Physics.Linecast( pos, pos + Vector3.down * 10.0f, out hit );
        if ( result )
        {
            hit_pos = hit.point;
        }
        return result;
    }

    /// <summary>
    /// Returns true at the first accepted hit in RaycastAll's order, which is not sorted by
    /// distance. layerMask is tested only through CPhysicalLayers; Unity's own layer mask is not
    /// passed to the query.
    /// </summary>
    public static bool Raycast( Vector3 origin, Vector3 direction, float distance = ( float )Mathf.Infinity, uint layerMask = uint.MaxValue, GameObject ignore_go = null )
    {
        RaycastHit[] hitInfos = Physics.RaycastAll(origin, direction, distance);

        if( hitInfos.Length == 0 )
            return ( false );

        for ( int i = 0; i < hitInfos.Length; ++i )
        {
            CPhysicalLayers hitObjectLayers = hitInfos[i].collider.gameObject.GetComponent<CPhysicalLayers>();

            // This check runs before the ignore tests, so an object without CPhysicalLayers is
            // skipped even when it is not ignore_go.
            if ( !hitObjectLayers )
                continue; // skip object which is not handling physical layer here

            // some special handling for GameObject ignorance
            if ( hitInfos[i].collider.gameObject == ignore_go )
                continue;

            // checking for CBodyPartCollider as well (hitInfos[i].collider.gameObject != ignore_go) does not fullfill the job at this point
            CBodyPartCollider bodyColl = hitInfos[i].collider.gameObject.GetComponent<CBodyPartCollider>();

            if ( bodyColl != null && bodyColl.GetParentChar().gameObject == ignore_go )
                continue;

            if ( hitObjectLayers.TestLayers( layerMask ) )
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Unlike the boolean overload, this keeps scanning and returns the nearest accepted hit. The
    /// ignore rules come before the layer test: ignore_go itself, body-part colliders whose owning
    /// character is ignore_go, and body parts whose owner has tag ignore_tag when that tag is not
    /// empty.
    /// </summary>
    public static bool Raycast( Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = ( float )Mathf.Infinity, uint layerMask = uint.MaxValue, GameObject ignore_go = null, string ignore_tag = "" ) 
    {
        bool hitFound = false;
        float nearestHitDistance = Mathf.Infinity;

        // A default RaycastHit is what the caller receives whenever false is returned.
        hitInfo = new RaycastHit();

        RaycastHit[] hitInfos = Physics.RaycastAll(origin, direction, distance);

        if( hitInfos.Length == 0 )
            return ( false );

        for ( int i = 0; i < hitInfos.Length; ++i )
        {
            // some special handling for GameObject ignorance
            if ( hitInfos[i].collider.gameObject == ignore_go )
                continue;

            CBodyPartCollider bodyColl = hitInfos[i].collider.gameObject.GetComponent<CBodyPartCollider>();
            if ( bodyColl != null )
            {
                // if we also handle "don't hit this gameObject" of CBodyPartCollider            
                if ( bodyColl.GetParentChar().gameObject == ignore_go )
                    continue;

                // special handling of ignore by tag
                if ( ignore_tag != string.Empty && ignore_tag != string.Empty && bodyColl.GetParentChar().gameObject.tag == ignore_tag )
                    continue;
            }

            CPhysicalLayers hitObjectLayers = hitInfos[i].collider.gameObject.GetComponent<CPhysicalLayers>();

            if ( !hitObjectLayers )
                continue; // skip object which is not handling physical layer here

            if ( hitObjectLayers.TestLayers( layerMask ) )
            {
                hitFound = true;
                if ( hitInfos[i].distance < nearestHitDistance )
                {
                    nearestHitDistance = hitInfos[i].distance;
                    hitInfo = hitInfos[i];
                }
            }
        }

        return hitFound;
    }

    /// <summary>
    /// Ray form without ignore parameters; the first accepted hit ends the scan.
    /// </summary>
    public static bool Raycast( Ray ray, float distance = ( float )Mathf.Infinity, uint layerMask = uint.MaxValue )
    {
        RaycastHit[] hitInfos = Physics.RaycastAll(ray, distance);

        if( hitInfos.Length == 0 )
            return ( false );

        for ( int i = 0; i < hitInfos.Length; ++i )
        {
            CPhysicalLayers hitObjectLayers = hitInfos[i].collider.gameObject.GetComponent<CPhysicalLayers>();

            if ( !hitObjectLayers )
                continue; // skip object which is not handling physical layer here

            if ( hitObjectLayers.TestLayers( layerMask ) )
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Ray form that returns the nearest accepted hit. hitInfo stays a default RaycastHit on false.
    /// </summary>
    public static bool Raycast( Ray ray, out RaycastHit hitInfo, float distance = ( float )Mathf.Infinity, uint layerMask = uint.MaxValue )
    {
        bool hitFound = false;
        float nearestHitDistance = Mathf.Infinity;

        hitInfo = new RaycastHit();

        RaycastHit[] hitInfos = Physics.RaycastAll(ray, distance);

        if( hitInfos.Length == 0 )
            return ( false );

        for ( int i = 0; i < hitInfos.Length; ++i )
        {
            CPhysicalLayers hitObjectLayers = hitInfos[i].collider.gameObject.GetComponent<CPhysicalLayers>();

            if ( !hitObjectLayers )
                continue; // skip object which is not handling physical layer here

            if ( hitObjectLayers.TestLayers( layerMask ) )
            {
                hitFound = true;
                if ( hitInfos[i].distance < nearestHitDistance )
                {
                    nearestHitDistance = hitInfos[i].distance;
                    hitInfo = hitInfos[i];
                }
            }
        }

        return hitFound;
    }

    /// <summary>
    /// Returns every accepted hit in RaycastAll's unsorted order; the array is empty when there are
    /// none.
    /// </summary>
    public static RaycastHit[] RaycastAll(Ray ray, float distance = ( float )Mathf.Infinity, uint layerMask = uint.MaxValue)
    {
        List<RaycastHit> wouldHitFilteredList = new List<RaycastHit>();

        RaycastHit[] hitInfos = Physics.RaycastAll(ray, distance);

        for ( int i = 0; i < hitInfos.Length; ++i )
        {
            CPhysicalLayers hitObjectLayers = hitInfos[i].collider.gameObject.GetComponent<CPhysicalLayers>();

            if ( !hitObjectLayers )
                continue; // skip object which is not handling physical layer here

            if ( hitObjectLayers.TestLayers( layerMask ) )
            {
                wouldHitFilteredList.Add( hitInfos[i] );
            }
        }

        return wouldHitFilteredList.ToArray();
    }

    /// <summary>
    /// Origin-and-direction form of the filtered RaycastAll above.
    /// </summary>
    public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = ( float )Mathf.Infinity, uint layerMask = uint.MaxValue)
    {
        List<RaycastHit> wouldHitFilteredList = new List<RaycastHit>();

        RaycastHit[] hitInfos = Physics.RaycastAll(origin, direction, distance);

        for ( int i = 0; i < hitInfos.Length; ++i )
        {
            CPhysicalLayers hitObjectLayers = hitInfos[i].collider.gameObject.GetComponent<CPhysicalLayers>();

            if ( !hitObjectLayers )
                continue; // skip object which is not handling physical layer here

            if ( hitObjectLayers.TestLayers( layerMask ) )
            {
                wouldHitFilteredList.Add( hitInfos[i] );
            }
        }

        return wouldHitFilteredList.ToArray();
    }

    /// <summary>
    /// SphereCastAll is filtered with the same CPhysicalLayers test, and the first accepted hit
    /// ends the scan.
    /// </summary>
    public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, float distance = (float)Mathf.Infinity, uint layerMask = uint.MaxValue)
    {
        RaycastHit[] hitInfos = Physics.SphereCastAll(origin, radius, direction, distance);

        if( hitInfos.Length == 0 )
            return ( false );

        for ( int i = 0; i < hitInfos.Length; ++i )
        {
            CPhysicalLayers hitObjectLayers = hitInfos[i].collider.gameObject.GetComponent<CPhysicalLayers>();

            if ( !hitObjectLayers )
                continue; // skip object which is not handling physical layer here

            if ( hitObjectLayers.TestLayers( layerMask ) )
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Builds a slash-separated path from the root down to go, such as Root/Child/go. The scene
    /// name is not included.
    /// </summary>
    public static string GetObjectScenePath( GameObject go )
    {
        string name = go.name;
        while ( go.transform.parent != null )
        {
            go = go.transform.parent.gameObject;
            name = go.name + "/" + name;
        }

        return name;
    }

    /// <summary>
    /// Sphere sweep that returns the nearest accepted hit, compared by the distance SphereCastAll
    /// reports.
    /// </summary>
    public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float distance = (float)Mathf.Infinity, uint layerMask = uint.MaxValue)
    {
        bool hitFound = false;
        float nearestHitDistance = Mathf.Infinity;

        hitInfo = new RaycastHit();

        RaycastHit[] hitInfos = Physics.SphereCastAll(origin, radius, direction, distance);

        if( hitInfos.Length == 0 )
            return ( false );

        for ( int i = 0; i < hitInfos.Length; ++i )
        {
            CPhysicalLayers hitObjectLayers = hitInfos[i].collider.gameObject.GetComponent<CPhysicalLayers>();

            if ( !hitObjectLayers )
                continue; // skip object which is not handling physical layer here

            if ( hitObjectLayers.TestLayers( layerMask ) )
            {
                hitFound = true;
                if ( hitInfos[i].distance < nearestHitDistance )
                {
                    nearestHitDistance = hitInfos[i].distance;
                    hitInfo = hitInfos[i];
                }
            }
        }

        return hitFound;
    }

    /// <summary>
    /// Ray form of the boolean SphereCast.
    /// </summary>
    public static bool SphereCast(Ray ray, float radius, float distance = (float)Mathf.Infinity, uint layerMask = uint.MaxValue)
    {
        RaycastHit[] hitInfos = Physics.SphereCastAll(ray, radius, distance);

        if( hitInfos.Length == 0 )
            return ( false );

        for ( int i = 0; i < hitInfos.Length; ++i )
        {
            CPhysicalLayers hitObjectLayers = hitInfos[i].collider.gameObject.GetComponent<CPhysicalLayers>();

            if ( !hitObjectLayers )
                continue; // skip object which is not handling physical layer here

            if ( hitObjectLayers.TestLayers( layerMask ) )
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Ray form of the nearest-hit SphereCast.
    /// </summary>
    public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float distance = (float)Mathf.Infinity, uint layerMask = uint.MaxValue)
    {
        bool hitFound = false;
        float nearestHitDistance = Mathf.Infinity;

        hitInfo = new RaycastHit();

        RaycastHit[] hitInfos = Physics.SphereCastAll(ray, radius, distance);

        if( hitInfos.Length == 0 )
            return ( false );

        for ( int i = 0; i < hitInfos.Length; ++i )
        {
            CPhysicalLayers hitObjectLayers = hitInfos[i].collider.gameObject.GetComponent<CPhysicalLayers>();

            if ( !hitObjectLayers )
                continue; // skip object which is not handling physical layer here

            if ( hitObjectLayers.TestLayers( layerMask ) )
            {
                hitFound = true;
                if ( hitInfos[i].distance < nearestHitDistance )
                {
                    nearestHitDistance = hitInfos[i].distance;
                    hitInfo = hitInfos[i];
                }
            }
        }

        return hitFound;
    }

    /// <summary>
    /// Returns every accepted sphere-cast hit in the order Unity reports them.
    /// </summary>
    public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float distance = (float)Mathf.Infinity, uint layerMask = uint.MaxValue)
    {
        List<RaycastHit> wouldHitFilteredList = new List<RaycastHit>();

        RaycastHit[] hitInfos = Physics.SphereCastAll(origin, radius, direction, distance);

        for ( int i = 0; i < hitInfos.Length; ++i )
        {
            CPhysicalLayers hitObjectLayers = hitInfos[i].collider.gameObject.GetComponent<CPhysicalLayers>();

            if ( !hitObjectLayers )
                continue; // skip object which is not handling physical layer here

            if ( hitObjectLayers.TestLayers( layerMask ) )
            {
                wouldHitFilteredList.Add( hitInfos[i] );
            }
        }

        return wouldHitFilteredList.ToArray();
    }

    /// <summary>
    /// Ray form of the filtered SphereCastAll.
    /// </summary>
    public static RaycastHit[] SphereCastAll(Ray ray, float radius, float distance = (float)Mathf.Infinity, uint layerMask = uint.MaxValue)
    {
        List<RaycastHit> wouldHitFilteredList = new List<RaycastHit>();

        RaycastHit[] hitInfos = Physics.SphereCastAll(ray, radius, distance);

        for ( int i = 0; i < hitInfos.Length; ++i )
        {
            CPhysicalLayers hitObjectLayers = hitInfos[i].collider.gameObject.GetComponent<CPhysicalLayers>();

            if ( !hitObjectLayers )
                continue; // skip object which is not handling physical layer here

            if ( hitObjectLayers.TestLayers( layerMask ) )
            {
                wouldHitFilteredList.Add( hitInfos[i] );
            }
        }

        return wouldHitFilteredList.ToArray();
    }

    /// <summary>
    /// IsSpotCharFree relies on this filter, so character colliders without CPhysicalLayers on
    /// their own object never block a spot.
    /// </summary>
    public static Collider[] OverlapSphere(Vector3 position, float radius, uint layerMask = uint.MaxValue)
    {
        List<Collider> wouldHitFilteredList = new List<Collider>();

        Collider[] hitColliders = Physics.OverlapSphere(position, radius );

        for ( int i = 0; i < hitColliders.Length; ++i )
        {
            CPhysicalLayers hitObjectLayers = hitColliders[i].gameObject.GetComponent<CPhysicalLayers>();

            if ( !hitObjectLayers )
                continue; // skip object which is not handling physical layer here

            if ( hitObjectLayers.TestLayers( layerMask ) )
            {
                wouldHitFilteredList.Add( hitColliders[i] );
            }
        }

        return wouldHitFilteredList.ToArray();
    }

    /// <summary>
    /// True at the first overlapping collider accepted by its CPhysicalLayers; false when nothing
    /// overlaps at all.
    /// </summary>
    public static bool CheckSphere(Vector3 position, float radius, uint layerMask = uint.MaxValue)
    {
        Collider[] hitColliders = Physics.OverlapSphere(position, radius );

        // no colliders at all
        if( hitColliders.Length == 0 )
            return ( false );

        for ( int i = 0; i < hitColliders.Length; ++i )
        {
            CPhysicalLayers hitObjectLayers = hitColliders[i].gameObject.GetComponent<CPhysicalLayers>();

            if ( !hitObjectLayers )
                continue; // skip object which is not handling physical layer here

            if ( hitObjectLayers.TestLayers( layerMask ) )
            {
                return true;
            }
        }

        return false;
    }

    public static bool Linecast(Vector3 start, Vector3 end, uint layerMask = uint.MaxValue)
    {
        RaycastHit hitInfo;
        return Linecast( start, end, out hitInfo, layerMask );
    }

    public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, uint layerMask = uint.MaxValue) 
    {
        hitInfo = new RaycastHit();

        return false;
    }

    public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float distance = (float)Mathf.Infinity, uint layerMask = uint.MaxValue)
    {
        return false;
    }

    public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float distance = (float)Mathf.Infinity, uint layerMask = uint.MaxValue )
    {
        hitInfo = new RaycastHit();

        return false;
    }

    public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float distance = (float)Mathf.Infinity, uint layermask = uint.MaxValue)
    {
        List<RaycastHit> wouldHitFilteredList = new List<RaycastHit>();

        return wouldHitFilteredList.ToArray();
    }

    public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, uint layermask = uint.MaxValue)
    {
        return false;
    }

    public static bool IsPathCloseToEnemy( Vector3 init_pos, Vector3 dest_pos, CCharacter character )
    {
        times_run++;

        CCharacter ch = null;
        if ( ch == null )
            return false;

			NavMeshPath path = new NavMeshPath();
			bool path_ok = NavMesh.CalculatePath( init_pos, dest_pos, NavMesh.AllAreas, path );
        Vector3 pe = ch.gameObject.transform.position;

			// get dist
			float dist_target_min = ( init_pos - pe ).sqrMagnitude;

        if ( path_ok )
        {
			Vector3 middlePoint;
			float sqDist;
			bool positive = false;


			// calc and check each corner
			for ( int i = 0; i < path.corners.Length - 1; ++i )
			{
				middlePoint = Vector3.Lerp( path.corners[i], path.corners[i + 1], 0.5f );
				sqDist = ( middlePoint - pe ).sqrMagnitude;
				if ( sqDist < dist_target_min && sqDist < 16 /*4.0f * 4.0f*/ )
				{
					positive = true;
					break;
				}
			}

			return positive;
        }

			return false;
    }

    // <-- for testing purposes only
    private void RotateTowardsCamera( GameObject go )
    {
        Camera camera = CCameraManager.GetStrategyCamera().GetCameraComponent();

        Vector3 relativPos = camera.transform.position - go.transform.position;

        Vector3 look = go.transform.InverseTransformDirection( relativPos );
        look.z = 0;
        look.Normalize();
        look = go.transform.TransformDirection( look );

        Quaternion trans2Status = Quaternion.FromToRotation( go.transform.up, look );
        float transAngle = 0;
        Vector3 transAxis = new Vector3();
        trans2Status.ToAngleAxis( out transAngle, out transAxis );
        transAxis = go.transform.InverseTransformDirection( transAxis );

        go.transform.Rotate( transAxis, transAngle, Space.World );
    }

    /// <summary>
    /// The substring match is case-insensitive; show 1 activates and any other value deactivates.
    /// FindObjectsOfType returns only active objects, so this can hide matching objects but cannot
    /// show again the ones it hid.
    /// </summary>
    public static void ToggleGOsContStr( int show, string namePart )
    {
        // transform to lowercase
        namePart = namePart.ToLower();

        // we need all gameobjects!
        GameObject[] objs = ( GameObject[] )FindObjectsOfType( typeof( GameObject ) );
        foreach ( GameObject obj in objs )
        {
            if ( obj.name.ToLower().Contains( namePart ) )
            {
                obj.SetActive( show == 1 );
            }
        }
    }

    /// <summary>
    /// Toggles Renderer.enabled instead of the object itself, so the objects stay active and a
    /// later call can turn them back on. Only objects with a Renderer on themselves are affected.
    /// </summary>
    public static void ToggleGORendererContStr( int show, string namePart )
    {
        // transform to lowercase
        namePart = namePart.ToLower();

        // we need all gameobjects!
        GameObject[] objs = ( GameObject[] )FindObjectsOfType( typeof( GameObject ) );
        foreach ( GameObject obj in objs )
        {
            // need that component
            if ( !obj.GetComponent<Renderer>() )
                continue;

            if ( obj.name.ToLower().Contains( namePart ) )
            {
                obj.GetComponent<Renderer>().enabled = ( show == 1 );
            }
        }
    }

    /// <summary>
    /// Unlike the name toggle above, the lowercased material name must equal matName exactly; a
    /// substring does not match.
    /// </summary>
    public static void ToggleGORendererWMat( int show, string matName )
    {
        // transform to lowercase
        matName = matName.ToLower();

        // we need all gameobjects!
        GameObject[] objs = ( GameObject[] )FindObjectsOfType( typeof( GameObject ) );
        foreach ( GameObject obj in objs )
        {
            // need that component
            if ( !obj.GetComponent<Renderer>() )
                continue;

            if ( obj.GetComponent<Renderer>().material.name.ToLower() == matName )
            {
                obj.GetComponent<Renderer>().enabled = ( show == 1 );
            }
        }
    }

    public static bool ActiveListenerExists()
    {
        // True when at least one AudioListener on an active object is enabled.
        AudioListener[] listeners = ( AudioListener[] )FindObjectsOfType( typeof( AudioListener ) );
        foreach ( AudioListener listener in listeners )
        {
            if ( listener.enabled )
            {
                return true;
            }
        }
        return false;
    }

    public static GameObject CreateDebugDummy( Vector3 pos, bool pause = false )
    {
        // Only development builds create the marker; release builds get null. With pause set,
        // Debug.Break pauses the editor after the marker is placed.
        if ( !Debug.isDebugBuild )
            return null;

        GameObject marker = new GameObject( "!_DebugDummy" );
        marker.transform.position = pos;

        if ( pause )
        {
            Debug.Break();
        }
        return marker;
    }

    #region UTILS
    /// <summary>
    /// Truncates to whole seconds. Hours and minutes are left out when zero, but seconds always
    /// appear. 3725.9 gives 62 minutes and 5 seconds, which split into 1 hour and 2 minutes: "1h 2m
    /// 5s". 60 gives "1m 0s", and 3600 gives "1h 0s".
    /// </summary>
    public static string SecondsToFormatedTimeString(float secs)
    {
        // get minutes from seconds
        int mins = (int)(secs / 60);

        //  modulso - get number of seconds left
        int seconds = (int)(secs % 60);

        // get hours from minutes
        int hours = mins / 60;

        // get number of minutes left
        mins = mins % 60;

        // prepare outout string
        string outstring = string.Empty;
        if ( hours > 0 )
        {
            outstring += hours + "h ";
        }
        if ( mins > 0 )
        {
            outstring += mins + "m ";
        }

        // finish string with seconds
        outstring += seconds + "s";
        
        return outstring;
    }
    #endregion

    public static void TakeScreenshot()
    {
        string screenShotName;
        string directory = Application.persistentDataPath + "/";
        // The name part combines the game start count from Registry, the current turn, and the
        // campaign and level indices written back to back.
        string gameStr = "_" + Registry.RestoreInt("AT_GameStartedTimes", 1) + "_" + CTurnManager.GetCurrentTurn().ToString() + "_" +
            CLevelInit.GetCurrCampaignIdx().ToString() + CLevelInit.GetCurrLevelIdx().ToString() + "_";

        // The counter is bumped until the file name is unused, so earlier screenshots are never
        // overwritten.
        do
        {
            s_ScreenshotCount++;
            screenShotName = directory + "screenshot_g" + gameStr + s_ScreenshotCount + ".png";

        }
        while
              (File.Exists (screenShotName) );

        Application.CaptureScreenshot( screenShotName );

        Debug.Log( "SCREENSHOT saved as: " + screenShotName );
    }

    public static float GetPopButtonSizeFactor()
    {
        // Scale relative to a 960-pixel width: 1920 gives 2.0 and 480 gives 0.5.
        return ( float )Screen.width / 960.0f;
    }

    /// <summary>
    /// Maps raw stick input through a dead zone and a quadratic response curve. When the magnitude
    /// is at or below 0.2, the input passes through unchanged. When the rescaled magnitude is below
    /// middleVal, the raw input is likewise returned as it was.
    /// </summary>
    public static void GetGamepadFactor( float inputValX, float inputValY, float middleVal, float maxFactor, out float outputValX, out float outputValY )
    {
        Vector2 motion = new Vector2( inputValX, inputValY );

        outputValX = motion.x;
        outputValY = motion.y;

        float s = motion.magnitude;
        if ( s <= 0.2f )
        {
            return;
        }

        // Rescales the live range 0.2..1 onto 0..1, so 0.6 becomes 0.5.
        s = ( s - 0.2f ) / 0.8f;

        if ( s < middleVal )
        {
            return;
        }

        // Above 0.85 the direction is normalized and s is set to 1, so full deflection yields
        // exactly maxFactor in length.
        if ( s > 0.85f )
        {
            motion.Normalize();
            s = 1.0f;
        }

        // a makes the curve pass through middleVal at s = middleVal and maxFactor at s = 1. For
        // input (0.6, 0), middleVal 0.2 and maxFactor 2: s is 0.5, a = 1.8 / 0.64 = 2.8125, and
        // result = 2.8125 * 0.09 + 0.2 = 0.453. The output x is then 0.6 * 0.453 = 0.272.
        float a = ( maxFactor - middleVal ) / ( ( 1 - middleVal ) * ( 1 - middleVal ) );
        float result = ( a * ( s - middleVal ) * ( s - middleVal ) ) + middleVal;

        // Below 0.85 the unnormalized input is scaled, so the curve multiplies the raw stick
        // vector rather than a unit direction.
        motion *= result;

        outputValX = motion.x;
        outputValY = motion.y;
    }

    public static void RotateTowardsPos( Transform trans, Vector3 pos )
    {
        Vector3 relativPos = pos - trans.position;

        // Drops the local z part of the offset to pos, so only the direction within the
        // transform's local XY plane is used. The rotation then takes trans.up onto that
        // direction.
        Vector3 look = trans.InverseTransformDirection( relativPos );
        look.z = 0;
        look.Normalize();
        look = trans.TransformDirection( look );

        Quaternion trans2Status = Quaternion.FromToRotation( trans.up, look );
        float transAngle = 0;
        Vector3 transAxis = new Vector3();
        trans2Status.ToAngleAxis( out transAngle, out transAxis );
        transAxis = trans.InverseTransformDirection( transAxis );

        trans.Rotate( transAxis, transAngle, Space.World );
    }

    public static void CheckForNameDupes( bool autoRename = false, bool logInConsole = false )
    {
        // Names must be unique across all seven component types together, because a single list of
        // seen names is shared. The first holder of a name in scan order keeps it, and later
        // holders count as dupes. counter restarts per type and feeds the rename suffix. A
        // GameObject carrying two scanned components is visited twice and so matches its own name.
        s_DupeCount = 0;
        s_DupesFixed = 0;
        int counter = 0;
        s_DupeCheckList.Clear();

        CCharacter[] chars = ( CCharacter[] )FindObjectsOfType( typeof( CCharacter ) );
        foreach ( CCharacter c in chars )
        {
            counter++;
            CheckNameDupe(c.gameObject, counter, autoRename);
        }

        counter = 0;
        CLootBox[] lootboxes = ( CLootBox[] )FindObjectsOfType( typeof( CLootBox ) );
        foreach ( CLootBox l in lootboxes )
        {
            counter++;
            CheckNameDupe(l.gameObject, counter, autoRename);
        }

        //-----
        counter = 0;
        CCoverEnvelope[] cce = ( CCoverEnvelope[] )FindObjectsOfType( typeof( CCoverEnvelope ) );
        foreach ( CCoverEnvelope ce in cce )
        {
            counter++;
            CheckNameDupe( ce.gameObject, counter, autoRename );
        }

        //-----
        counter = 0;
        CKillTrigger[] cktr = ( CKillTrigger[] )FindObjectsOfType( typeof( CKillTrigger ) );
        foreach ( CKillTrigger ck in cktr )
        {
            counter++;
            CheckNameDupe(ck.gameObject, counter, autoRename);
        }

        //-----
        counter = 0;
        CTriggerZone[] ctzt = ( CTriggerZone[] )FindObjectsOfType( typeof( CTriggerZone ) );
        foreach ( CTriggerZone ctz in ctzt )
        {
            counter++;
            CheckNameDupe(ctz.gameObject, counter, autoRename);
        }

        //-----
        counter = 0;
        CMissionObjective[] cmo = ( CMissionObjective[] )FindObjectsOfType( typeof( CMissionObjective ) );
        foreach ( CMissionObjective mo in cmo )
        {
            counter++;
            CheckNameDupe(mo.gameObject, counter, autoRename);
        }

        //-----
        counter = 0;
        CSpecialBehaviourTarget[] csbt = ( CSpecialBehaviourTarget[] )FindObjectsOfType( typeof( CSpecialBehaviourTarget ) );
        foreach ( CSpecialBehaviourTarget sbtg in csbt )
        {
            counter++;
            CheckNameDupe(sbtg.gameObject, counter, autoRename);
        }
        
        // has to be presented by one statement in debug because strings are stored for normal draw call creation
        if ( s_DupeCount > 0 )
        {
            Debug.Log( "Dupes found: " + s_DupeCount + " / fixed: " + s_DupesFixed +
                " Processed -  CCharacter:" + chars.Length +
                " CKillTrigger: " + cktr.Length +
                " CTriggerZone: " + ctzt.Length +
                " CMissionObjective: " + cmo.Length +
                " CSpecialBehaviourTarget: "+ csbt.Length);
        }
    }

    public static void CheckNameDupe(GameObject go, int counter, bool rename = false)
    {
        string old_name = go.name;
        // Without rename, a duplicate is only logged as an error and keeps its name.
        if ( s_DupeCheckList.Contains( go.name ) )
        {
            s_DupeCount++;
            if ( !rename )
            {
                Debug.LogError( "Found critical name duplicity: " + go.name + " Fix IMMEDIATELY!" );
            }
            else
            {
                // Appends _uq<counter>, then random _<n> suffixes until the name is unused; a
                // second Guard scanned third in its type becomes Guard_uq3.
                go.name += "_uq" + counter;
                while ( s_DupeCheckList.Contains( go.name ) )
                {
                    go.name += "_" + UnityEngine.Random.Range( 1, 100000 );
                }
                s_DupesFixed++;
                Debug.LogWarning( "Duplicity renamed " + old_name + "->" + go.name + " please SAVE THE SCENE!" );
            }
        }

        // The final name is recorded in both cases, so a third copy of the same name is caught as
        // well.
        s_DupeCheckList.Add( go.name );
    }

    public static bool IsSmokeBetweenChars( CCharacter shooter, CCharacter target )
    {
        Vector3 aPos = shooter.GetHeadBonePosition();
        Vector3 bPos = target.GetHeadBonePosition();
        Vector3 direction = bPos - aPos;
        float distance = Vector3.Magnitude( direction );

        // The ray runs head to head with mask 512, only bit 9, through the filtered Raycast. The
        // result is true when any object whose CPhysicalLayers accepts that bit lies between the
        // two heads.
        return Raycast( aPos, direction.normalized, distance, 512u );
    }

    public static void CheckUsedAtlasesAndFonts(string ignoredAtlas, string ignoredFont)
    {
        // Logs every active sprite, sliced sprite and label whose atlas or font name differs from
        // the one given, along with parent and grandparent. Each widget must have an atlas or font
        // and a grandparent, since both are read without checks.
        UISprite[] usprites = ( UISprite[] )FindObjectsOfType( typeof( UISprite ) );
        foreach ( UISprite sp in usprites )
        {
            if ( sp.atlas.name != ignoredAtlas )
            {
                Debug.Log( "sprite " + sp + " atlas " + sp.atlas + " par:" + sp.transform.parent + "/" + sp.transform.parent.transform.parent );
            }
        }


        UISlicedSprite[] ussprites = ( UISlicedSprite[] ) FindObjectsOfType( typeof( UISlicedSprite ) );
        foreach ( UISlicedSprite sp in ussprites )
        {
            if ( sp.atlas.name != ignoredAtlas )
            {
                Debug.Log( "sliced sprite " + sp + " atlas " + sp.atlas + " par:" + sp.transform.parent + "/" + sp.transform.parent.transform.parent );
            }
        }

        UILabel[] ulabels = ( UILabel[] )FindObjectsOfType( typeof( UILabel ) );
        foreach ( UILabel l in ulabels )
        {
            if ( l.bitmapFont.name != ignoredFont )
            {
                Debug.Log( "label " + l + " atlas " + l.bitmapFont + " par:" + l.transform.parent + "/" + l.transform.parent.transform.parent );
            }
        }
    }

    public static bool CharacterInView(CCharacter chr)
    {
        // Looks only at a direct child named Body. isVisible is true when any camera renders the
        // object, which in the editor includes the scene view.
        Transform body = chr.transform.FindChild( "Body" );
        if ( !body || !body.GetComponent<Renderer>() )
        {
            return false;
        }

        return body.GetComponent<Renderer>().isVisible;
    }

    public static bool IsDeviceXbox()
    {
        return false;
    }
}
