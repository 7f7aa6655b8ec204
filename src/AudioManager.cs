using UnityEngine;

/// <summary>
/// Music and sound switches (kept in LocalSettings), the two music sources, the source sound
/// effects play through, and the shared button sounds.
/// </summary>
public class AudioManager : MonoBehaviour
{
	public AudioSource audioSource1;
	public AudioSource audioSource2;
	public AudioSource sfxSource;

	public AudioClipComponent btnDownSfx;
	public AudioClipComponent btnUpSfx;
	public AudioClipComponent btndisabled;

	private static AudioManager ms_instance;

	public static AudioManager Instance
	{
		get
		{
			return ms_instance;
		}
	}

	public static bool musicIsOn
	{
		get
		{
			return LocalSettings.MusicOn;
		}
		set
		{
			LocalSettings.MusicOn = value;
		}
	}

	public static bool sfxIsOn
	{
		get
		{
			return LocalSettings.SfxOn;
		}
		set
		{
			LocalSettings.SfxOn = value;
		}
	}

	private void Awake()
	{
		ms_instance = this;
		this.MusicOnOff(musicIsOn);
		this.SFXOnOff(sfxIsOn);
	}

	private void OnDestroy()
	{
		if (ms_instance == this)
		{
			ms_instance = null;
		}
	}

	public void MusicOnOff(bool bOn)
	{
		this.audioSource1.mute = !bOn;
		this.audioSource2.mute = !bOn;
	}

	public void SFXOnOff(bool bOn)
	{
		this.sfxSource.mute = !bOn;
	}
}
