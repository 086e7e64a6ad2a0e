/*
 * Stores a target object and method name; OnClick sends that message to the target.
 */
using UnityEngine;
using UnityEngine.UI;

public class ActionButton: MonoBehaviour {
	
	public string  methodCall;
	public GameObject target;
    

	public void SetAction(GameObject targetObject, string method) {
		
		target = targetObject;
		methodCall = method;
		
	}
	
	void OnClick() {
        
        target.SendMessage( methodCall );
	}
}
