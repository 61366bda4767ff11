/*
 * Asset holding a target object and a serialized list of objects added one at a time; LogObjects
 * prints each listed object's world position to the console.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LookAtScript: ScriptableObject {
	public GameObject target;

	[SerializeField]
	private List<GameObject> translatableObjects = new List<GameObject>();
	
	public List<GameObject> objectList
	{
		get
		{
			return translatableObjects;
		}
	}
	
	public void AddTransObject(GameObject transObj){
		translatableObjects.Add(transObj);

	}
	
	public void LogObjects(){
		for(int i = 0;i < translatableObjects.Count;i++){
			Debug.Log(translatableObjects[i].transform.position);
		}
	}

}
