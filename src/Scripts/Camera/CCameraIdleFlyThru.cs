/*
 * Drives a fly-through camera that fades in from black and takes over from the strategy camera.
 * Start registers the static instance, holds the loop animation on its first frame and hides the
 * overlay, logos and text. The Fade coroutine darkens the overlay, swaps the enabled camera and
 * toggles logos, dust, skybox, HUD and floating names while the screen is covered, then fades back
 * out. InitFade stops any running fade before starting a new one.
 */
using UnityEngine;
using System.Collections;

public class CCameraIdleFlyThru : MonoBehaviour
{
  public GameObject m_UIFadeRootObj;
  public UISprite m_BlackSprite;

  // logo fly through
  public GameObject m_LogoBis;
  public GameObject m_LogoAT;
  public GameObject m_Text;
  public GameObject m_Camera;


  /// <summary>
  /// Read by IsActive and IdleFlyThruCamPresent, and cleared by ResetStaticVars.
  /// </summary>
  static CCameraIdleFlyThru s_Instance = null;

  Camera m_OrigCamera;

  bool m_IsActive = false;

  public GameObject Dust1;
  public GameObject Dust2;


  // Use this for initialization
  void Start()
  {
    CCameraIdleFlyThru.s_Instance = this;

    // The instance is registered even when this early return skips the rest of the setup.
    if (!CCameraManager.GetStrategyCamera())
      return;
    m_OrigCamera = CCameraManager.GetStrategyCamera().GetCameraComponent();

    GetComponent<Animation>().Play("Camera_Scene_1_1_LoopAnim");
    // Playing at speed 0 holds the clip until Fade sets the speed to 1.
    GetComponent<Animation>()["Camera_Scene_1_1_LoopAnim"].speed = 0;

    m_UIFadeRootObj.SetActive(false);
    gameObject.SetActive(false);

    m_LogoBis.SetActive(false);
    m_LogoAT.SetActive(false);
    m_Text.SetActive(false);
  }

  public static void ResetStaticVars()
  {
    CCameraIdleFlyThru.s_Instance = null;
  }

  public static bool IdleFlyThruCamPresent()
  {
    return (CCameraIdleFlyThru.s_Instance != null);
  }

  public static void EnableCam(bool enable)
  {
  }

  void InitFade(bool fadeIn)
  {
    // Stops an earlier fade so two coroutines don't both write the sprite alpha.
    StopAllCoroutines();

    m_UIFadeRootObj.SetActive(true);
    gameObject.SetActive(true);

    StartCoroutine(Fade(fadeIn));
  }

  IEnumerator Fade(bool fadeIn)
  {
    float time1;
    float time2;

    // Fading in darkens over 1 second and clears over 5; fading out takes 0.5 seconds each way.
    time1 = fadeIn ? 1f : 0.5f;

    time2 = fadeIn ? 5f : 0.5f;

    CCameraIdleFlyThru.s_Instance.m_IsActive = fadeIn;

    if (fadeIn)
    {
      gameObject.GetComponent<Camera>().enabled = false;
      m_Camera.SetActive(true);
    }

    m_UIFadeRootObj.SetActive(true);
    gameObject.SetActive(true);

    if (fadeIn)
    {
      m_BlackSprite.color = new Color(0, 0, 0, 0);
    }

    Color color = m_BlackSprite.color;

    // Alpha rises from its current value, so with time1 of 1 this takes about 60 frames at 60 fps.
    for (float a = color.a; a < 1f; a += Time.deltaTime / time1)
    {
      m_BlackSprite.color = new Color(1, 1, 1, a);
      yield return 0;
    }



    // The camera swap and scene toggles happen while the overlay is at full alpha.
    GetComponent<Camera>().enabled = fadeIn;
    m_OrigCamera.enabled = !fadeIn;

    CCameraIdleFlyThru.s_Instance.Dust1.SetActive(!fadeIn);
    CCameraIdleFlyThru.s_Instance.Dust2.SetActive(!fadeIn);

    CCameraIdleFlyThru.s_Instance.m_LogoBis.SetActive(fadeIn);
    CCameraIdleFlyThru.s_Instance.m_LogoAT.SetActive(fadeIn);
    CCameraIdleFlyThru.s_Instance.m_Text.SetActive(fadeIn);
   
    CLevelInit.EnableSkybox(fadeIn);

    GetComponent<Animation>()["Camera_Scene_1_1_LoopAnim"].speed = fadeIn ? 1f : 0;

    CCharFloatName.EnableFloatingItems(!fadeIn);
    CGUIHUD.SetActive(!fadeIn);
    if (!fadeIn)
      CCharFloatName.RefreshCam();

    for (float a = m_BlackSprite.color.a; a > 0.0f; a -= Time.deltaTime / time2)
    {
      m_BlackSprite.color = new Color(1, 1, 1, a);
      yield return 0;
    }
  }

  public static bool IsActive()
  {
    if (!CCameraIdleFlyThru.s_Instance)
    {
      return false;
    }

    return CCameraIdleFlyThru.s_Instance.m_IsActive;
  }

  public static float GetIdleTimeToStart()
  {
    return 60f;
  }
}
