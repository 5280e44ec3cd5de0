/*
 * Stretches a sprite so its bounds fill a fixed target size, and locks inspector editing when
 * editable is off.
 */
using UnityEngine;

/// <summary>
/// Dark mask.
/// </summary>
public class DarkMask : MonoBehaviour {
	public bool editable = true;
	
	/// <summary>
	/// Rescale
	/// </summary>
	public void rescale(){
		SpriteRenderer sp = GetComponent<SpriteRenderer>();
		Vector3 sz = sp.bounds.size;
		// Factors multiply the current scale: a 2-unit-wide sprite at ratio 1 gets scaleX 7.67.
		float scaleX = 15.34f / sz.x * GameLevel.screen_ratio;
		float scaleY = 12.78f / sz.y;
		
		Vector3 scale = transform.localScale;
		scale.x *= scaleX;
		scale.y *= scaleY;
		transform.localScale = scale;
	}
	
	private void OnValidate(){
		if(editable)
			hideFlags = HideFlags.None;
		else
			hideFlags = HideFlags.NotEditable;
	}
}
