using UnityEngine;

public class OptimizedScene : MonoBehaviour {

	public GameObject[] spawnablePrefabs;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
