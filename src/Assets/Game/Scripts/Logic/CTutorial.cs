/*
 * Holds the tutorial's static on/off flag and current stage number. Other code reads the stage,
 * for example to force operator turns below stage 4 and to play the boot camp shooter sounds only
 * up to stage 1.
 */
using UnityEngine;

public class CTutorial : MonoBehaviour
{
    public static void  ResetStaticVars ()
    {
          
        s_TutorialActive     = false;
        s_CurrTutorialStage  = 0;
    }

    
    static bool     s_TutorialActive     = false;
    static int      s_CurrTutorialStage  = 0;


    public static void  NextTutorialStep ()
    {
        s_CurrTutorialStage ++;
    }

    public static void  EnableTutorial (bool enable)
    {
    }

    public static int   GetCurrTutorialStage ()
    {
        return s_CurrTutorialStage;
    }

    public static void  SetCurrTutorialStage (int stage)
    {
        s_CurrTutorialStage = stage;
    }

    public static bool  IsActive ()
    {
        return s_TutorialActive;
    }
};
