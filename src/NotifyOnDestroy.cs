/*
 * Logs a warning with each destroyed object's name and its parent's, if any.
 */
using UnityEngine;

public class NotifyOnDestroy : MonoBehaviour {
	private void OnDestroy() {
		var parentName = "";
		if (transform.parent != null) {
			parentName = transform.parent.gameObject.name;
		}
		Debug.LogWarning("Object destroyed: " + name + " parent: " + parentName);

	}
}
