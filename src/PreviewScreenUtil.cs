using UnityEngine;

public class PreviewScreenUtil
{
	/// <summary>
	/// The renderer bounds of the object in screen pixels, through Camera.main.
	/// </summary>
	public static Rect getObjectBounds(GameObject _obj)
	{
		Bounds _bounds = _obj.renderer.bounds;
		Vector3 _min = Camera.main.WorldToScreenPoint(_bounds.min);
		Vector3 _max = Camera.main.WorldToScreenPoint(_bounds.max);
		return new Rect(Mathf.Min(_min.x, _max.x), Mathf.Min(_min.y, _max.y), Mathf.Abs(_max.x - _min.x), Mathf.Abs(_max.y - _min.y));
	}
}
