using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Calls a method by name on the target through SendMessage.
/// </summary>
public class ActionButton: MonoBehaviour {
	
	public string  methodCall;
	public GameObject target;
    

	public void SetAction(GameObject obj, string method) {
		
		target = obj;
		methodCall = method;
		
	}
	
	void OnClick() {
        
        target.SendMessage( methodCall );
	}
}
