/*
 * Keeps one character's HUD button in step with that character's state. Awake caches the child
 * widgets by fixed path, and each RefreshButton call looks the character up by m_CharIdx through
 * CCharacterManager. It then writes the name, HP, ammo, weapon icon and action-point boxes into
 * those widgets. When a fade applies, each widget's color is tweened so the active character's
 * button is opaque and raised with a green name, while the others drop to partial alpha and sit
 * lower. A static previous-selection index is shared by every button and written one frame late by
 * a coroutine, and an empty magazine starts a looping coroutine that blinks the ammo label until
 * ammo comes back.
 */
using UnityEngine;

public class CGUIOperatorButton : MonoBehaviour
{
    /// <summary>
    /// Index passed straight to CCharacterManager.GetCharForIdx on every refresh, so it must be set
    /// through the inspector or SetCharIdx before RefreshButton runs.
    /// </summary>
    public int m_CharIdx = -1;
    /// <summary>
    /// The two boxes form an action-point display: RefreshButton shows APBox1 only at 2 or more AP
    /// and APBox2 at 1 or more.
    /// </summary>
    GameObject m_APBox1, m_APBox2;
    UISprite m_Bcg;
    UILabel m_Name;
    UISlider m_HPBar, m_WeaponBar;
    UILabel m_HPBarLabel, m_WeaponBarLabel;
    UISprite m_WeaponImage;

    /// <summary>
    /// Alpha given to every widget of a non-active character's button when a fade is applied; the
    /// active character's button uses 1.
    /// </summary>
    float m_InactiveAlpha = 0.6f;
    /// <summary>
    /// Duration in seconds of each color tween that RefreshButton starts.
    /// </summary>
    float m_ChangeTime = 0.2f;
    Color m_IncapacitatedColor = new Color(0.7f, 0.0f,0.0f, 1.0f);
    /// <summary>
    /// Local Y of the button when its character is active, 5 units above m_DefaultY; both are
    /// overwritten on each refresh (-56/-61 with the large HUD, -66/-71 otherwise).
    /// </summary>
    float m_SelectedY = -66.0f;
    float m_DefaultY = -71.0f;

    /// <summary>
    /// Incapacitated state seen on the previous refresh; a change between calls forces the fade
    /// branch so the background can switch to or from red.
    /// </summary>
    bool m_WasIncapacitated = false;
    /// <summary>
    /// Guard so only one BlinkAmmoLabel coroutine runs at a time; set true inside the coroutine and
    /// cleared when RefreshButton stops it.
    /// </summary>
    bool m_AmmoBlinkActive = false;

    /// <summary>
    /// Static, so every button instance reads and writes the same last-selected index.
    /// </summary>
    static int s_PrevSelCharIdx = -1;

    /// <summary>
    /// Each child is looked up by fixed name; if one is missing, Find returns null and the member
    /// access after it throws, so the prefab hierarchy must keep these names.
    /// </summary>
    void Awake()
    {
        m_APBox1 = transform.Find("APBox1").gameObject;
        m_APBox2 = transform.Find("APBox2").gameObject;
        m_WeaponImage = transform.Find("WeaponIcon").GetComponent<UISprite>();
        m_Name = transform.Find("Name").GetComponent<UILabel>();
        m_HPBar = transform.Find("HPBar").GetComponent<UISlider>();
        m_HPBarLabel = transform.Find("HPBar/HPLabel").GetComponent<UILabel>();
        m_WeaponBar = transform.Find("WeaponBar").GetComponent<UISlider>();
        m_WeaponBarLabel = transform.Find("WeaponBar/Label").GetComponent<UILabel>();
        m_Bcg = transform.Find("Bcg").GetComponent<UISprite>();
    }

    /// <summary>
    /// Called repeatedly to sync the button; activate only matters when the button is currently
    /// inactive, letting the caller turn it back on and refresh it in one call instead of returning
    /// early.
    /// </summary>
    public void RefreshButton(bool doFade=false, bool activate=false)
    {
        // On large aspect screens; the HUD gets moved up a bit, raising the character buttons is needed
        if (CGUIHUD.LargeGUINeeded())
        {
            m_SelectedY = -56.0f;
            m_DefaultY = -61.0f;
        }
        else
        {
            m_SelectedY = -66.0f;
            m_DefaultY = -71.0f;
        }

        //if we change which character is active, fade
        doFade = true;
        if (s_PrevSelCharIdx != CCharacterManager.GetActiveCharIdx()) { doFade = true; }

        float alpha = 1.0f;

        // A sleeping character's button is hidden and no widget is updated; afterwards only a call
        // with activate set can show it again, and only once the character no longer sleeps.
        if (CCharacterManager.GetCharForIdx(m_CharIdx).GetCharState() == ECharStates.SLEEPING) {
            gameObject.SetActive(false);
            return;
        }

        CCharacter character = CCharacterManager.GetCharForIdx(m_CharIdx);
        if (character.GetCurrState() == ECharStates.SLEEPING) { gameObject.SetActive(false); return; }

        if (!gameObject.activeInHierarchy)
        { //we might activate and deactivate button if it's needed
            if (activate)
                gameObject.SetActive(activate);
            else
                return;
        }

        bool isIncapacitated = (character.GetCurrState() == ECharStates.INCAPACITATED);
        if (isIncapacitated != m_WasIncapacitated)
        {
            doFade = true;
        }
        // Stored after the comparison so the next call compares against this one.
        m_WasIncapacitated = isIncapacitated;

        //Store some vars so we don't have to get them every frame
        CCharData charData = character.GetCharDataComponent();
        CCharWeaponManager charWeaponMngr = character.GetWeaponManagerComponent();
        // -1 means the HP label shows current over max, for example "45/60"; any other value shows
        // a countdown, for example 3 gives "< 3 >".
        int turnsTilDies = charData.GetTurnsBeforeDies();

        // Store default position so we can pop this button
        Vector3 pos = gameObject.transform.localPosition;

        if (doFade)
        {
            // Example: with character 2 active, the button for index 0 gets alpha 0.6 and Y -71
            // (or -61 on a large HUD), while the button for index 2 gets alpha 1 and Y -66 (or
            // -56).
            if (CCharacterManager.GetActiveCharIdx() != m_CharIdx) {
                alpha = m_InactiveAlpha;
                gameObject.transform.localPosition = new Vector3(pos.x, m_DefaultY, pos.z); }
            else {
                alpha = 1.0f;
                gameObject.transform.localPosition = new Vector3(pos.x, m_SelectedY, pos.z); }

            // The background tint keeps the chosen alpha, so an incapacitated non-active character
            // shows dark red at 0.6.
            if (isIncapacitated)
            {
                TweenColor.Begin(m_Bcg.gameObject, m_ChangeTime, new Color(m_IncapacitatedColor.r,
                                                                        m_IncapacitatedColor.g,
                                                                        m_IncapacitatedColor.b,
                                                                        alpha));
            }
            else
            {
                TweenColor.Begin(m_Bcg.gameObject, m_ChangeTime, new Color(1.0f, 1.0f, 1.0f, alpha));
            }

            TweenColor.Begin(m_APBox1.gameObject, m_ChangeTime, new Color(1.0f, 1.0f, 1.0f, alpha));
            TweenColor.Begin(m_APBox2.gameObject, m_ChangeTime, new Color(1.0f, 1.0f, 1.0f, alpha));
            TweenColor.Begin(m_WeaponImage.gameObject, m_ChangeTime, new Color(1.0f, 1.0f, 1.0f, alpha));
            TweenColor.Begin(m_HPBar.gameObject, m_ChangeTime, new Color(1.0f, 1.0f, 1.0f, alpha));
            TweenColor.Begin(m_WeaponBar.gameObject, m_ChangeTime, new Color(1.0f, 1.0f, 1.0f, alpha));

            //If current character, color the name on green
            if (CCharacterManager.GetActiveCharIdx() == m_CharIdx) {
                TweenColor.Begin(m_Name.gameObject, m_ChangeTime, new Color(0.0f, 0.5f, 0.1f, alpha)); }
            else {
                TweenColor.Begin(m_Name.gameObject, m_ChangeTime, new Color(0.0f, 0.0f, 0.0f, alpha)); }

            if (turnsTilDies == -1)
            {
                TweenColor.Begin(m_HPBarLabel.gameObject, m_ChangeTime, new Color(0.0f, 0.0f, 0.0f, alpha));
            }
            else
            {
                TweenColor.Begin(m_HPBarLabel.gameObject, m_ChangeTime, new Color(0.0f, 0.0f, 0.0f, alpha));
            }

            TweenColor.Begin(m_WeaponBarLabel.gameObject, m_ChangeTime, new Color(0.0f, 0.0f, 0.0f, alpha));
        }

        //The normal things happen every frame

              //Name
        m_Name.text = CCharacterManager.GetNameForIdx(m_CharIdx);

        m_WeaponBarLabel.text = charWeaponMngr.GetAmmoCountFormatedString(); // Ammo Label
        if (turnsTilDies == -1)
        {
            m_HPBarLabel.color = Color.black;
            m_HPBarLabel.text = charData.GetHP() + "/" + charData.GetMaxHP(); //HP Label
        }
        else
        {
            m_HPBarLabel.color = Color.black;
            m_HPBarLabel.text = "< " + turnsTilDies + " >"; //HP Label en modo dying
        }

        // Casting both operands to float avoids integer division, which would give 0 for any
        // partial magazine; 3 of 12 rounds gives 0.25.
        m_WeaponBar.value = (float)charWeaponMngr.GetAmmoCount() / (float)charWeaponMngr.GetAmmoMaxCount(); //Ammo status
        // One float cast is enough to make the division floating point: 45 HP of 60 gives 0.75.
        m_HPBar.value = (float)charData.GetHP() / charData.GetMaxHP(); //HP status

        m_WeaponImage.spriteName = charWeaponMngr.GetWeaponIconName(); //Weapon state icon

        // With 2 AP both boxes show, with 1 only APBox2, with 0 neither.
        m_APBox1.SetActive(charData.GetCurrAP() >= 2); //AP status
        m_APBox2.SetActive(charData.GetCurrAP() >= 1); //AP status
        
        //store current sel char idx so we can fade if next round (or after playing with a non-selected char) we don't return to this same character again
        if (CCharacterManager.GetActiveCharIdx() != m_CharIdx && gameObject.activeInHierarchy)
        {
            StartCoroutine(SetPrevActCharIdx());
        }

        // The blink starts once per empty period thanks to m_AmmoBlinkActive, and is stopped as
        // soon as ammo is above zero again.
        if (CCharacterManager.GetCharForIdx(m_CharIdx).GetWeaponManagerComponent().GetAmmoCount() == 0) {
            if (!m_AmmoBlinkActive) {
                InitBlinkAnim();
            }
        }
        else if(m_AmmoBlinkActive) {
            // Stopping by name matches the string-based StartCoroutine in InitBlinkAnim; Unity's
            // StopCoroutine(string) only stops coroutines that were started by name.
            StopCoroutine("BlinkAmmoLabel");
            m_AmmoBlinkActive = false;
        }
    }

    System.Collections.IEnumerator SetPrevActCharIdx()
    {
        yield return 0; //this coro is used as we want to wait  1 frame (so we don't apply the change we just detected)
        // Read after the one-frame wait, so it stores the active index as it stands on the next
        // frame.
        s_PrevSelCharIdx = CCharacterManager.GetActiveCharIdx();
    }
    
    /// <summary>
    /// Flashes the background: snaps it to dark red, then tweens it back to opaque white over one
    /// second.
    /// </summary>
    public void ShowHitEffect()
    {        
        m_Bcg.color = new Color(0.5f, 0.0f, 0.0f, 1.0f);
        TweenColor.Begin(m_Bcg.gameObject, 1.0f, Color.white);
    }

    public void InitBlinkAnim()
    {
        StartCoroutine("BlinkAmmoLabel");
    }

    /// <summary>
    /// Runs until stopped: each 0.8 s cycle tweens the ammo label to red over 0.4 s, waits that
    /// long, then tweens it back to black the same way.
    /// </summary>
    System.Collections.IEnumerator BlinkAmmoLabel()
    {
        m_AmmoBlinkActive = true;

        while (true)
        {
            TweenColor.Begin(m_WeaponBarLabel.gameObject, 0.4f, Color.red);
            yield return new WaitForSeconds(0.4f);

            TweenColor.Begin(m_WeaponBarLabel.gameObject, 0.4f, Color.black);
            yield return new WaitForSeconds(0.4f);
        }
    }

    public int GetCharIdx()
    {
        return m_CharIdx;
    }

    /// <summary>
    /// Changing the index does not refresh the button; the next RefreshButton call uses it.
    /// </summary>
    public void SetCharIdx(int newIdx)
    {
        m_CharIdx = newIdx;
    }
}
