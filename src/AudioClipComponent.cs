using UnityEngine;

/// <summary>
/// A clip played through AudioManager: music replaces what audioSource1 plays, a sound effect
/// plays once on the effects source.
/// </summary>
public class AudioClipComponent : MonoBehaviour
{
	public AudioClip audioClip;

	public bool playOnAwake;

	public bool isMusic;

	private void Awake()
	{
		if (this.playOnAwake)
		{
			this.Play();
		}
	}

	public void Play()
	{
		AudioManager manager = AudioManager.Instance;
		if (manager == null)
		{
			return;
		}
		if (this.isMusic)
		{
			manager.audioSource1.clip = this.audioClip;
			manager.audioSource1.loop = true;
			manager.audioSource1.Play();
		}
		else
		{
			manager.sfxSource.PlayOneShot(this.audioClip);
		}
	}
}
