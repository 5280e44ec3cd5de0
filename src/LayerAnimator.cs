/*
 * Scrolls a layer sideways each frame by speedX times SpinePerson.player_speed times
 * smoothDeltaTime, and recycles tiles so the layer never shows a gap. game_objects holds the tile
 * instances from left to right, and game_objects_id gives each one's index into tiles; both lists
 * must be filled, non-empty and parallel before LateUpdate runs. After the layer has moved more
 * than check_interval since the last check, the tile at the trailing end is moved to the leading
 * end if the leading edge has come inside the screen bounds set up in Start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// pos and size give a tile's horizontal extent relative to its transform: the left edge is x +
/// pos.x and the right edge is the left edge + size.x. Only offsetX is read, as a gap added when a
/// tile is moved.
/// </summary>
[Serializable]
public class TileData
{
	[SerializeField, HideInInspector]
	public Vector3 size;
	[SerializeField, HideInInspector]
	public Vector3 pos;
	public GameObject prefab;
	public float offsetX;
	public float offsetY;
	public float offsetZ;

	public TileData() : base()
	{
	}
}

[Serializable]
public class LayerAnimator : MonoBehaviour
{
	public List<TileData> tiles = new List<TileData>(1);

	private float check_interval = 1.0f;

	public float speedX = -0.1f;

	[HideInInspector]
	public List<GameObject> game_objects = new List<GameObject>();

	[HideInInspector]
	public List<int> game_objects_id = new List<int>();

	private float screen_width;

	private float half_screen_width;

	private float min;

	private float max;

	private float last_check_pos_x;

	private float pos_x;

	// Use this for initialization
	private void Start()
	{
		Camera camera = Camera.main == null ? Camera.current : Camera.main;
		if (camera == null)
		{
			camera = tk2dCamera.Instance.camera;
		}
		// Pixel width over 100 gives world width. For example, 1280 px gives 12.8 wide, min -11.4
		// and max 17.8, and tiles are recycled only while the end tile's edge lies inside that
		// range.
		screen_width = camera.pixelWidth / 100.0f;
		half_screen_width = screen_width / 2.0f;
		min = -half_screen_width - 5.0f;
		max = screen_width + 5.0f;
		pos_x = transform.position.x;
	}

	// Update is called once per frame
	private void LateUpdate()
	{
		pos_x += speedX * SpinePerson.player_speed * Time.smoothDeltaTime;

		transform.position = new Vector3(float.Parse(pos_x.ToString("0.##")), transform.position.y, transform.position.z);

		// At most one tile moves per check, and last_check_pos_x is reset whether or not one did,
		// so filling a larger gap takes further checks.
		if (last_check_pos_x - pos_x > check_interval)
		{
			// Смещение произошло в правую сторону
			int last_id = game_objects.Count - 1;
			int last_tiles_id = game_objects_id[last_id];
			GameObject last_tile = game_objects[last_id];
			TileData last_tiles_data = tiles[last_tiles_id];
			float last_x = last_tile.transform.position.x;
			float last_rx = last_x + last_tiles_data.pos.x + last_tiles_data.size.x;

			if (last_rx < max)
			{
				int first_id = game_objects_id[0];
				GameObject first_tile = game_objects[0];
				TileData first_data = tiles[first_id];
				Vector3 p = first_tile.transform.position;
				p.x = float.Parse((last_rx - first_data.pos.x + first_data.offsetX).ToString("0.##"));
				first_tile.transform.position = p;

				game_objects.RemoveAt(0);
				game_objects_id.RemoveAt(0);

				game_objects.Add(first_tile);
				game_objects_id.Add(first_id);
			}
			last_check_pos_x = pos_x;
		}
		else if (last_check_pos_x - pos_x < -check_interval)
		{
			// Смещение произошло в левую сторону
			int first_id = 0;
			int first_tiles_id = game_objects_id[first_id];
			GameObject first_tile = game_objects[first_id];
			TileData first_tiles_data = tiles[first_tiles_id];
			float first_x = first_tile.transform.position.x;
			float first_lx = first_x + first_tiles_data.pos.x;

			if (first_lx > min)
			{
				int last_id = game_objects.Count - 1;
				int last_tiles_id = game_objects_id[last_id];
				GameObject last_tile = game_objects[last_id];
				TileData last_data = tiles[last_tiles_id];
				Vector3 p = last_tile.transform.position;
				// The last tile is placed so that its right edge, plus offsetX, meets the first
				// tile's left edge, and then it becomes the first entry of both lists.
				p.x = float.Parse((first_lx - last_data.pos.x - last_data.size.x - last_data.offsetX).ToString("0.##"));
				last_tile.transform.position = p;

				game_objects.RemoveAt(last_id);
				game_objects_id.RemoveAt(last_id);

				game_objects.Insert(0, last_tile);
				game_objects_id.Insert(0, last_tiles_id);
			}
			last_check_pos_x = pos_x;
		}
	}
}
