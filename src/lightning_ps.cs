/*
 * When spawned, shakes the level screen and plays its sound with a random 0.95–1.05 factor.
 */
using UnityEngine;

public class lightning_ps : MonoBehaviour
{
	public AudioClip sound_fx;

	private void Start()
	{
		GameLevel.self.startScreenShake(0.5f, 0.5f);
		Syletix.Sound.SoundTrack.PlaySound(sound_fx, GameLevel.snd_fx_vol, Random.Range(0.95f, 1.05f), 0f, 0f);
	}
}
