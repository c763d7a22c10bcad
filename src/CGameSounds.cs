/*
 * Static front end for one-shot sound effects and the global sound settings. PlayGameSound maps a
 * sound type to a resource name and volume, then spawns a temporary object with an AudioSource at
 * the given object's position and gives it a CDelayedDestroy set to the clip length. An enabled
 * flag, stored through Registry, gates every effect and is passed on to the main menu, the ambient
 * manager and speech. The volume property is used by ambient sounds; effects here use only their
 * fixed per-type volumes.
 */
using UnityEngine;
//////////////////////////////
public class CGameSounds : MonoBehaviour 
{
	private static float s_SoundsVolume = 1.0f;
	private static bool s_SoundsEnabled = true;
	//////////////////////////////
	public static void PlayGameSound(EGameSounds sound_type)
	{
		PlayGameSound(sound_type, null);
	}
	//////////////////////////////
	public static void PlayGameSound(EGameSounds sound_type, GameObject go)
	{
		if(s_SoundsEnabled == false)
			return;

		string sound = string.Empty;
		Vector3 pos = Vector3.zero;
		float volume = 1.0f;
		// One roll from 0 to 99 serves all random variants: below 33 picks the first, 33 to 65 the
		// second, 66 to 99 the third.
		int rand = Random.Range(0, 100);

		// Without a GameObject the source stays at the origin and the clip is loaded from the GUI
		// folder.
		if (go != null)
			pos = go.transform.position;

		switch(sound_type)
		{
		case EGameSounds.CHAR_MOVE_START:
			{
				sound = "civil-equipment-run-04";
				volume = 0.3f;
				break;
			}
		case EGameSounds.CHAR_MOVE_END:
			{
				sound = "civil-equipment-run-04";
				volume = 0.3f;
				break;
			}
		case EGameSounds.CHAR_WOUNDED_GROAN:
			{
				if(rand < 33)
				{
					sound = "george-damage-g1-04";
				}
				else if(rand < 66)
				{
					sound = "george-damage-g2-01";
				}
				else
				{
					sound = "george-damage-g2-02";
				}
				break;
			}
		case EGameSounds.CHAR_HIT:
			{
				if(rand < 33)
				{
					sound = "george-hit-05";
				}
				else if(rand < 66)
				{
					sound = "george-hit-06";
				}
				else
				{
					sound = "george-hit-07";
				}
				volume = 0.4f;
				break;
			}
		case EGameSounds.CHAR_FALL:
			{
				sound = "fall_to_ground1";
				volume = 0.35f;
				break;
			}
		case EGameSounds.GUI_OPEN_INV:
			{
				sound = "Gear-prim-sprint-04";
				volume = 0.35f;
				break;
			}
		case EGameSounds.CHAR_PLACES_MINE:
			{
				sound = "walk_02";
				volume = 0.75f;
				break;
			}
		case EGameSounds.GUI_OPEN_INGAME_MENU:
			{
				sound = "Map_zoom_in";
				break;
			}
		case EGameSounds.GUI_CLOSE_INGAME_MENU:
			{
				sound = "Map_zoom_out";
				break;
			}
		// Types without a case return before any object is created.
		default:
			return;
		}

		GameObject soundS = new GameObject("GameSoundSource_" + sound_type);
		AudioSource audio = soundS.AddComponent<AudioSource>();
		audio.volume = volume;
		audio.minDistance = 3.5f;
		string path = "Sounds/";
		if(go == null)
			path = "Sounds/GUI/";
		// The resource path is folder plus name, e.g. "Sounds/GUI/" + "Map_zoom_in" when no
		// GameObject is given.
		AudioClip clip = (AudioClip)(Resources.Load(path + sound));
        CDelayedDestroy dd = soundS.AddComponent<CDelayedDestroy>();
        // The temporary object lives as long as the clip lasts; this line needs the clip to have
        // loaded.
        dd.Init(clip.length);
		audio.clip = clip;
		audio.transform.position = pos;
		audio.Play();			
	}
	//////////////////////////////
	public static void ToggleSounds()
	{
		EnableSounds(!s_SoundsEnabled);
	}
	//////////////////////////////
	public static void EnableSounds(bool enabled)
	{		
		s_SoundsEnabled = enabled;
		// The menu is told first, then ambient sounds are started or stopped, then the choice is
		// saved.
		CGUIMainMenu.ToggleSounds(s_SoundsEnabled);
		if(CAmbientSoundManager.GetInstance())
			CAmbientSoundManager.GetInstance().ToggleSounds(s_SoundsEnabled);
		Registry.StoreBool("DefaultPlayer_Prefs_SFXEnabled", s_SoundsEnabled);
		// Speech is only faded when disabling; enabling does not resume it.
		if(!enabled && CSpeech.IsSpeechPlaying())
			CSpeech.FadeCurrentAudio();
	}
	//////////////////////////////
	public static bool AreSoundsEnabled()
	{
		return s_SoundsEnabled;	
	}
	//////////////////////////////
	public static void RestoreSoundsEnabledState()
	{
		// Defaults to enabled when nothing is stored; only the options checkbox is updated, not
		// the ambient sounds or the main menu.
		s_SoundsEnabled = Registry.RestoreBool("DefaultPlayer_Prefs_SFXEnabled", true);
		CGUIOptions.SetSFXEnabledCheckBox(s_SoundsEnabled);
	}
	//////////////////////////////
	public static float volume
	{
		get { return s_SoundsVolume; }
		set 
		{
			// Setting the volume immediately rescales every ambient sound through the manager, if
			// one exists.
			s_SoundsVolume = value; 
			if(CAmbientSoundManager.GetInstance())
				CAmbientSoundManager.GetInstance().UpdateVolume();
		}
	}
	//////////////////////////////
}
