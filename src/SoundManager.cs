using UnityEngine;

public class SoundManager : MonoBehaviour
{
	[SerializeField]
	private AudioSource _audio;

	private static SoundManager _instance;

	/// <summary>
	/// Plays the clip once on the scene's SoundManager while the player's sound is on; without a
	/// SoundManager in the scene nothing plays.
	/// </summary>
	public static void PlaySound( AudioClip clip, float volume )
	{
		if( !PlayerInfo.Instance.IsSound )
		{
			return;
		}

		if( _instance == null )
		{
			_instance = FindObjectOfType<SoundManager>();

			if( _instance == null )
			{
				return;
			}
		}

		_instance._audio.PlayOneShot( clip, volume );
	}
}
