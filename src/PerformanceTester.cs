/*
 * Shows debug buttons that toggle scene fog and scatter random building prefabs, for measuring
 * rendering load.
 */
using UnityEngine;

public class PerformanceTester : MonoBehaviour {
	bool bUseFog;

	public GameObject[] buildingPrefabs;

	// Use this for initialization
	void Start () {
		// Copies the scene's fog setting so the first toggle flips its actual state.
		bUseFog = RenderSettings.fog;	
	}
	
	// Update is called once per frame
	void Update () {
	}
	void AddBuildings(int count) {
		var xRangeStart = 0;
		var xRangeEnd = 3000;
		for (int i = 0; i < count; i++) {
			var prefab = buildingPrefabs [Random.Range (0, buildingPrefabs.Length)];
			// Integer Random.Range excludes the maximum, so x and z fall in 0–2999.
			GameObject.Instantiate (prefab, new Vector3 (Random.Range (xRangeStart, xRangeEnd), 0, Random.Range(xRangeStart, xRangeEnd)), prefab.transform.rotation);
		}
	}

	public void OnGUI() {
		int yOff = 500;
		if (GUI.Button(new Rect(10, yOff + 10, 200, 50), "Toggle Fog")) {
			bUseFog = !bUseFog;
			RenderSettings.fog = bUseFog;
		}


		if (GUI.Button(new Rect(10, yOff + 70, 200, 50), "Add 100 Buildings")) {
			AddBuildings(100);
		}
	}
}
