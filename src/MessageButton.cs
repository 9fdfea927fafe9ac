using UnityEngine;
using System.Collections;

/// <summary>
/// Send button with a 10-second cooldown measured with Time.time.
/// </summary>
public class MessageButton : MonoBehaviour {
	[SerializeField]
	private int _messageType;
	[SerializeField]
	private MessageManager _manager;
	private float _lastMessagingTime;
	
	private void OnEnable(){
		// The coroutine stops when the object is disabled, so re-enabling after the cooldown has
		// passed turns the button back on here, and re-enabling during it waits out the rest.
		if (Time.time >= _lastMessagingTime + 10.0f)
			GetComponent<UnityEngine.UI.Button> ().interactable = true;
		else if (!GetComponent<UnityEngine.UI.Button> ().interactable)
			StartCoroutine (reactiveButton ());
	}
	
	public void OnClick(){
		GetComponent<UnityEngine.UI.Button> ().interactable = false;
		_manager.createMessageBox(_messageType);
		_lastMessagingTime = Time.time;
		
		StartCoroutine (reactiveButton ());
	}
	
	IEnumerator reactiveButton(){
		yield return new WaitForSeconds(_lastMessagingTime + 10.0f - Time.time);
		GetComponent<UnityEngine.UI.Button> ().interactable = true;
	}
}
