/*
 * Rescales the object so its bounds width matches XMaxSize percent of the screen width, in Awake
 * and, unless calulateStartOnly is set, on every FixedUpdate.
 */
using UnityEngine;

public class XScaleModifayer : MonoBehaviour 
{
	public bool scaleDownOnly = false;

	public bool calulateStartOnly = false;

	public float XMaxSize = 10;

	void Awake()
	{
		Calculate ();
	}
	
	void FixedUpdate () 
	{
		if (!calulateStartOnly)
			Calculate ();
	}

	public void Calculate()
	{
		Rect bounds = PreviewScreenUtil.getObjectBounds (gameObject);
		float screenXPart = Screen.width / 100F * XMaxSize;
		if (bounds.width < screenXPart && scaleDownOnly)
			return; // do nothing

		// For example, Screen.width 1000 and XMaxSize 10 give 100, so a bounds width of 200
		// multiplies localScale by 0.5.
		float scalePart = screenXPart / bounds.width;
		transform.localScale *= scalePart;
	}
}
