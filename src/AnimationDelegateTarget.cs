/*
 * OnEndAnimation sends the callback message to the target object, doing nothing when no target is
 * set.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class AnimationDelegateTarget : MonoBehaviour {

	public GameObject _target;
	public string _callback;
	
	public void OnEndAnimation () {
        if (_target) {
           _target.SendMessage (_callback);
        }
    }

}
