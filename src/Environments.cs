/*
 * Maps each world name to its wall and floor prefabs, built once in Awake from the inspector list.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class WorldEnvironement {
	public GameObject PermanentWallPrefab;
	public GameObject FloorPrefab;
	public string worldName;
}

public class Environments : MonoBehaviour {
	public List<WorldEnvironement> environments;
	Dictionary<string, WorldEnvironement> environmentLookUp;

	public void Awake() {
		environmentLookUp = new Dictionary<string, WorldEnvironement>();
		foreach (WorldEnvironement e in environments) {
			// Dictionary.Add throws if two entries share a worldName.
			environmentLookUp.Add(e.worldName, e);
		}
	}

	public WorldEnvironement GetEnvironment (string worldName) {
		WorldEnvironement output = null;
		// An unknown name leaves output null, so callers get null instead of an exception.
		environmentLookUp.TryGetValue(worldName, out output);
		return output;
	}
}
