using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps inactive instances per prefab. The pool lists share the prefab array's indices, and
/// objects are matched to prefabs by name.
/// </summary>
public class ObjectPool : MonoBehaviour {

	public GameObject[] objectPrefabs;
	public List<GameObject>[] pooledObjects;
	public List<GameObject> [] unpooledObjects;

	public int[] poolBuffer;

	protected GameObject container;

	public static ObjectPool instance = null;

	public static bool debug = false;

	void Awake() {
		instance = this;
	}

	void Start () {
		// create a container to store all pooled objects as children
		container = new GameObject("Object Pool");
		container.transform.parent = transform;

		// create object pools
		pooledObjects = new List<GameObject>[objectPrefabs.Length];
		unpooledObjects = new List<GameObject>[objectPrefabs.Length];
		// populate pools with objects
		int i = 0;
		foreach(GameObject obj in objectPrefabs) {
			pooledObjects[i] = new List<GameObject>();
			unpooledObjects [i] = new List<GameObject> ();

			// decide how many objects to pre-spawn, based on buffer list
			int numObjects = 0;
			// Prefabs beyond the length of poolBuffer start with an empty pool.
			if (i < poolBuffer.Length) {
				numObjects = poolBuffer[i];
			}

			// pre-spawn
			for(int j = 0; j < numObjects; j ++) {

				GameObject newObj = Instantiate(obj) as GameObject;
				// Every lookup in this class matches by name, so instances must keep exactly the
				// prefab's name.
				newObj.name = obj.name; // Remove (Clone) from name

				// put the current object to the pool
				PoolObject(newObj);
			}

			i++;
		}
	}

	/// Grab the next object from the object pool, return null if none available
	public GameObject GetObject(string ObjectType) {
		// find object with correct type
		for (int i = 0; i < objectPrefabs.Length; i++) {
			GameObject obj = objectPrefabs [i];
			if (obj.name == ObjectType) {
				// object type found, try to get it from the pool
				if (pooledObjects[i].Count > 0) {
					// get first object
					GameObject pooledObject = pooledObjects[i][0];

					// remove from the pool
					pooledObjects [i].RemoveAt (0);

					// Move object to the pool container
					pooledObject.transform.parent = container.transform;

					// activate the object
					pooledObject.SetActive(true);

					// Add object to the unpooled list for checking purposes
					unpooledObjects [i].Add(pooledObject);

					// log the remove action
					if(debug) print(pooledObject.name + " removed from pool");

					// return the object
					return pooledObject;
				}
				// A known type with an empty pool ends the search and returns null. No new
				// instance is ever created here.
				break;
			}
		}

		Debug.LogError("No active : " + ObjectType + " is available!");
		return null;
	}

	public GameObject[] GetInsideObjects(string ObjectType){
		for (int i = 0; i < pooledObjects.Length; i++) {
			// A list is identified by the name of its first element, so an empty list never
			// matches.
			if (pooledObjects [i].Count > 0 && pooledObjects [i] [0].name == ObjectType) {
				return pooledObjects [i].ToArray ();
			}
		}
		return null;
	}

	public GameObject[] GetOutsideObjects(string ObjectType){
		// unpooledObjects only exists after Start, so before then this returns null.
		if (unpooledObjects != null) {
			for (int i = 0; i < unpooledObjects.Length; i++) {
				if (unpooledObjects [i].Count > 0 && unpooledObjects [i] [0].name == ObjectType) {
					return unpooledObjects [i].ToArray ();
				}
			}
		}
		return null;
	}

	/// Pool an object and put it back to the pool container
	public void PoolObject(GameObject Target) {
		// find object with correct name
		for (int i = 0; i < objectPrefabs.Length; i++) {
			// Objects whose name matches no prefab are left untouched: they are neither
			// deactivated nor pooled.
			if (objectPrefabs [i].name == Target.name) {
				// remove from unpooled list
				if (unpooledObjects [i].Contains (Target)) {
					unpooledObjects[i].Remove (Target);
				}

				// deactivate the object
				Target.SetActive (false);

				// Move object to the pool container
				Target.transform.parent = container.transform;

				// Put the object to the list of pooled objects
				pooledObjects [i].Add (Target);

				// log the pool action
				if(debug) print(Target.name + " added to pool");

				return;
			}
		}
	}
}
