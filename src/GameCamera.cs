using UnityEngine;

/// <summary>
/// On the game camera: the sprite shown while the pause button holds the game, and whether the
/// level is being (re)loaded.
/// </summary>
public class GameCamera : MonoBehaviour
{
	public GameObject pause_sprite;
	public bool isLoading = false;
}
