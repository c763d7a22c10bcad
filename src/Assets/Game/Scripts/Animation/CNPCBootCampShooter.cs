/*
 * Adds timed sound events to the soldier's firing animation and plays the matching clip when each
 * event fires. Start waits three seconds, then registers thirteen events on the
 * "F_firing_soldier1" clip of the attached Animation component. Unity calls PlaySound by name at
 * each event time, and the event's int parameter picks the shot, reload-out or reload-in sound.
 * Sounds play only while game sounds are on and the tutorial is active at stage 1 or below, and
 * they always come from one fixed world position.
 */
using UnityEngine;
using System.Collections;

public class CNPCBootCampShooter : MonoBehaviour
{
    public AudioClip m_ShootSound     = null;
    public AudioClip m_ReloadInSound  = null;
    public AudioClip m_ReloadOutSound = null;


    IEnumerator Start ()
    {
        // The three-second wait runs before any event is added, so the clip plays silently until
        // then.
        yield return new WaitForSeconds(3f);

        AnimationEvent shootSoundEvent = new AnimationEvent();
        shootSoundEvent.functionName = "PlaySound";

        // Parameter 0 selects the shot sound; each of the eleven times below, in seconds into the
        // clip, adds one shot event.
        shootSoundEvent.intParameter = 0; shootSoundEvent.time = 0.08f; GetComponent<Animation>()["F_firing_soldier1"].clip.AddEvent(shootSoundEvent);
        shootSoundEvent.intParameter = 0; shootSoundEvent.time = 0.18f; GetComponent<Animation>()["F_firing_soldier1"].clip.AddEvent(shootSoundEvent);
        shootSoundEvent.intParameter = 0; shootSoundEvent.time = 1.09f; GetComponent<Animation>()["F_firing_soldier1"].clip.AddEvent(shootSoundEvent);
        shootSoundEvent.intParameter = 0; shootSoundEvent.time = 1.80f; GetComponent<Animation>()["F_firing_soldier1"].clip.AddEvent(shootSoundEvent);
        shootSoundEvent.intParameter = 0; shootSoundEvent.time = 2.15f; GetComponent<Animation>()["F_firing_soldier1"].clip.AddEvent(shootSoundEvent);
        shootSoundEvent.intParameter = 0; shootSoundEvent.time = 3.01f; GetComponent<Animation>()["F_firing_soldier1"].clip.AddEvent(shootSoundEvent);
        shootSoundEvent.intParameter = 0; shootSoundEvent.time = 8.22f; GetComponent<Animation>()["F_firing_soldier1"].clip.AddEvent(shootSoundEvent);
        shootSoundEvent.intParameter = 0; shootSoundEvent.time = 9.10f; GetComponent<Animation>()["F_firing_soldier1"].clip.AddEvent(shootSoundEvent);
        shootSoundEvent.intParameter = 0; shootSoundEvent.time = 9.28f; GetComponent<Animation>()["F_firing_soldier1"].clip.AddEvent(shootSoundEvent);
        shootSoundEvent.intParameter = 0; shootSoundEvent.time = 10.13f; GetComponent<Animation>()["F_firing_soldier1"].clip.AddEvent(shootSoundEvent);
        shootSoundEvent.intParameter = 0; shootSoundEvent.time = 10.32f; GetComponent<Animation>()["F_firing_soldier1"].clip.AddEvent(shootSoundEvent);

        // The reload events fall in the gap between the shots at 3.01 s and 8.22 s: parameter 1
        // (reload out) at 5 s, then 2 (reload in) at 7 s.
        shootSoundEvent.intParameter = 1; shootSoundEvent.time = 5f; GetComponent<Animation>()["F_firing_soldier1"].clip.AddEvent(shootSoundEvent);
        shootSoundEvent.intParameter = 2; shootSoundEvent.time = 7f; GetComponent<Animation>()["F_firing_soldier1"].clip.AddEvent(shootSoundEvent);
    }

    private void   PlaySound (AnimationEvent animEvent)
    {
        if (!CGameSounds.AreSoundsEnabled ())
            return;

        // Example: with the tutorial active at stage 2 this check returns early, so nothing plays.
        if (!CTutorial.IsActive () || CTutorial.GetCurrTutorialStage() > 1)
            return;

        // An int parameter other than 0, 1 or 2 falls through every branch and plays nothing.
        if (animEvent.intParameter == 0)
        {
            CSingleShotAudio.Play(new Vector3(9.7f, -0.89f, 10.98f), m_ShootSound, 0.1f);
        }

        else if (animEvent.intParameter == 1)
        {
            CSingleShotAudio.Play(new Vector3(9.7f, -0.89f, 10.98f), m_ReloadOutSound, 0.5f);
        }

        else if (animEvent.intParameter == 2)
        {
            CSingleShotAudio.Play(new Vector3(9.7f, -0.89f, 10.98f), m_ReloadInSound, 0.5f);
        }
    }
}
