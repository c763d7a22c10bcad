/*
 * Shows a temporary message over a dark background: ShowInappText stores the text and restarts the
 * single display coroutine, which fades in, holds, fades out and then disables both widgets. Awake
 * finds the Background and InappText children and starts them hidden.
 */
using UnityEngine;
using System.Collections;

public class CGUIInAppText : MonoBehaviour
{
    static CGUIInAppText s_Instance = null;

    UILabel m_Label;
    UISprite m_Bcg;

    string m_Text;
    
    public static void ResetStaticVars()
    {
        s_Instance = null;
    }


    // ON AWAKE /////////////////////////////////////////////////////////////////////////////////////
    void Awake()
    {
        s_Instance = this;

        m_Bcg = transform.Find("Background").GetComponent<UISprite>();
        m_Label = transform.Find("InappText").GetComponent<UILabel>();

        m_Bcg.enabled = false;
        m_Label.enabled = false;
    }


    // SHOW TEXTS ///////////////////////////////////////////////////////////////////////////////////
    public static void ShowInappText(string text)
    {
        s_Instance.gameObject.SetActive(true);
        
        s_Instance.m_Text = text;

        // Stopping first means a new message restarts the whole timeline instead of overlapping a
        // running one.
        s_Instance.StopAllCoroutines();
        s_Instance.StartCoroutine(s_Instance.ShowInappTextCor());
    }

    IEnumerator ShowInappTextCor()
    {
        m_Bcg.enabled = true;
        m_Label.enabled = true;

        m_Label.text = m_Text;

        // Background fades from clear to 85% black over 0.25 s while the text fades in over 1 s.
        m_Bcg.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
        TweenColor.Begin(m_Bcg.gameObject, 0.25f, new Color(0.0f, 0.0f, 0.0f, 0.85f));

        m_Label.color = Color.clear;
        TweenColor.Begin(m_Label.gameObject, 1.0f, Color.white);


        // Display for 5 sec
        yield return new WaitForSeconds(5.0f);


        TweenColor.Begin(m_Bcg.gameObject, 1.0f, new Color(0.0f, 0.0f, 0.0f, 0.0f));
        TweenColor.Begin(m_Label.gameObject, 0.5f, Color.clear);


        // Remove text and background
        yield return new WaitForSeconds(2.0f);

        // About seven seconds after showing, both widgets are disabled, while the GameObject stays
        // active.
        m_Bcg.enabled = false;
        m_Label.enabled = false;
    }
}
