/*
 * Logs startup time and every frame's delta, also in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class EditorParticles : MonoBehaviour {
	void Start() {
		Debug.Log("Start " + Time.realtimeSinceStartup);
	}

	void Update() {
		Debug.Log("Update " + Time.deltaTime);
	}
}
