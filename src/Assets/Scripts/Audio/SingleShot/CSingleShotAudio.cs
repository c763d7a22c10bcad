/*
 * Plays one-off sound clips through static helpers. Each helper picks a clip, usually loaded from
 * Resources by path, and a volume, then passes through PlaySound. PlaySound returns early when
 * game sounds are disabled; otherwise it creates a temporary GameObject with an AudioSource at a
 * position, scales the volume by CGameSounds.volume, and attaches CDelayedDestroy set to the clip
 * length.
 */
using UnityEngine;

public class CSingleShotAudio : MonoBehaviour
{
    public static void PlaySirenSound()
    {
        AudioClip clip = Resources.Load("Sounds/siren") as AudioClip;
        // A volume of 0 keeps the AudioSource's default, because PlaySound overrides the volume
        // only when it is above 0.
        PlaySound(Vector3.zero, clip, 0f);
    }

    public static void PlayDestroyBeaconSound()
    {
        AudioClip clip = Resources.Load("Sounds/hit_beacon") as AudioClip;
        PlaySound(Vector3.zero, clip, 0.35f);
    }

    public static void PlayReloadSound(CCharacter chr, AudioClip clip)
    {
        PlaySound(chr.transform.position, clip);
    }

    public static void PlayKnifeAttackSound(CCharacter chr)
    {
        AudioClip clip = Resources.Load("Sounds/civil-equipment-run-04") as AudioClip;
        if (clip)
            PlaySound(chr.transform.position, clip, 10f);
    }

    public static void PlaySilendSound(AudioClip clip)
    {
        // Plays the clip at 0.001 volume, which is effectively silent.
        PlaySound(Vector3.zero, clip, 0.001f);
    }

    public static void PlayLevelHitSound(Vector3 position)
    {
        AudioClip clip;
        // Even chance between the two hit clips.
        if (Random.value < 0.5f)
        {
            clip = Resources.Load("Sounds/hit_earth_01") as AudioClip;
        }
        else
        {
            clip = Resources.Load("Sounds/hit_earth_02") as AudioClip;
        }

        if (clip)
            PlaySound(position, clip, 10f);
    } 

    public static void Play(Vector3 pos, AudioClip clip, float vol=0f)
    {
        PlaySound(pos, clip, vol);
    }

    //sound played by CCharacter
    public static void Play(CCharacter shooter)
    {
        float minDistanceMulti = 1f;
        // On Android, the minimum distance becomes 15 instead of 1.5, so shots stay at full volume
        // over a larger radius.
        if (Application.platform == RuntimePlatform.Android)
        {
            minDistanceMulti = 10f;
        }
        // Returns before any weapon lookups when sounds are off.
        if (!CGameSounds.AreSoundsEnabled())
            return;

        AudioClip shotSound = shooter.GetWeaponManagerComponent().GetShotSound();
        Vector3 nozzlePos = shooter.GetWeaponManagerComponent().GetWeaponNozzlePos();
        PlaySound(nozzlePos, shotSound,0f,minDistanceMulti);        
    }

    private static void PlaySound(Vector3 pos, AudioClip clip, float vol = 0f,float minDistanceMulti = 1f)
    {
        if (!CGameSounds.AreSoundsEnabled())
            return;

        GameObject go = new GameObject("ShotSoundSource");
        AudioSource ac = go.AddComponent<AudioSource>();
        ac.minDistance = 1.5f * minDistanceMulti;

        CDelayedDestroy component = go.AddComponent<CDelayedDestroy>();
        component.Init(clip.length);

        // Example: vol 0.35 with a global volume of 0.5 gives 0.175.
        if (vol > 0.0f)
        {
            ac.volume = vol;
        }
        ac.volume *= CGameSounds.volume;
        ac.clip = clip;
        ac.transform.position = pos;
        ac.Play();
        
    }
}
