/*
 * Pools message bubbles and stacks them in a scrolling content panel. Each new bubble is placed
 * _createdMessage * 107 below the top, reusing a disabled bubble when one exists, and MessageBox
 * hands expired bubbles back through removedMessageBox. Each frame, Update shows at most one
 * queued GameManager message as the other side's, scrolls the content toward the newest bubble
 * and, once no bubble is shown, resets the scroll and the placement counter.
 */
using UnityEngine;
using System.Collections.Generic;

public class MessageManager : MonoBehaviour {
	[SerializeField]
	private RectTransform _content;
	
	[SerializeField]
	private GameObject _messageBox;
	
	private const float MESSAGE_HEIGHT = 107;
	
	private List<GameObject> _enabledMessageBox = new List<GameObject> ();
	private List<GameObject> _disabledMessageBox = new List<GameObject> ();
	
	private int _createdMessage;
	
	public void createMessageBox(int type){
		// Bubbles created through this overload are shown as own messages.
		createMessageBox (type, true);
		byte[] value = new byte[2]{ 11, (byte)type };
	}
	
	public void createMessageBox(int type, bool isMyMessage){
		GameObject tmpMessageBox;
		
		if (_disabledMessageBox.Count == 0) {
			tmpMessageBox = Instantiate(_messageBox);
			tmpMessageBox.GetComponent<MessageBox>().setManager(this);
			tmpMessageBox.GetComponent<MessageBox>().setMessage(type, isMyMessage);
			tmpMessageBox.transform.SetParent(_content.transform);
			tmpMessageBox.transform.localScale = Vector3.one;
			
			_enabledMessageBox.Add(tmpMessageBox);
			
		} else {
			tmpMessageBox = _disabledMessageBox[0];
			tmpMessageBox.SetActive(true);
			tmpMessageBox.GetComponent<MessageBox>().setMessage(type, isMyMessage);
			_disabledMessageBox.Remove(tmpMessageBox);
			
			_enabledMessageBox.Add(tmpMessageBox);
		}
		
		tmpMessageBox.GetComponent<RectTransform> ().localPosition = new Vector3 (0, _createdMessage * -MESSAGE_HEIGHT, 0);
		_createdMessage ++;
	}
	
	public void removedMessageBox(GameObject target){
		target.SetActive (false);
		_enabledMessageBox.Remove (target);
		_disabledMessageBox.Add (target);
	}
	
	public void Update(){
		if (GameManager.Instance._multiMessage.Count > 0) {
			createMessageBox(GameManager.Instance._multiMessage.Dequeue(), false);
		}
		
		if (_enabledMessageBox.Count > 0) {
			float targetY = _content.anchoredPosition.y;
			
			//Move down
			if (targetY < _createdMessage * MESSAGE_HEIGHT) {
				targetY += 320 * Time.deltaTime;
				if(targetY >= _createdMessage * MESSAGE_HEIGHT){
					targetY = _createdMessage * MESSAGE_HEIGHT;
				}
				_content.anchoredPosition = new Vector2(0, targetY);
			}
		}
		
		//Reset scrollPos
		if (_enabledMessageBox.Count == 0) {
			if (_content.anchoredPosition.y != 0) {
				_content.anchoredPosition = Vector2.zero;
				_createdMessage = 0;
			}
		}
	}
}
