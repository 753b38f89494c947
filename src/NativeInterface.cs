/*
 * Component and static init hook whose bodies are all empty.
 */
using UnityEngine;

public class NativeInterface : MonoBehaviour {
	void Start() {
	}

	void Update() {
	}
		
	public static void DoNativeInit() {
	}

}
