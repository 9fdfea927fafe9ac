/*
 * Shows one chat bubble. setMessage picks the own or the other side's background and an icon by
 * type, and once _limitTime seconds have passed since the box was enabled, it asks its manager to
 * deactivate and pool it.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageBox : MonoBehaviour {
	[SerializeField]
	private float _limitTime = 3.0f;
	[SerializeField]
	private Image _imgIcon;
	[SerializeField]
	private Sprite[] _sprIconList = new Sprite[8];
	[SerializeField]
	private GameObject _myBG;
	[SerializeField]
	private GameObject _enemyBG;
	private float _time;
	
	[HideInInspector]
	public MessageManager _msgManager;
	
	private void OnEnable(){
		// Resetting here gives a reused box its full lifetime.
		_time = 0;
	}
	
	void Update(){
		_time += Time.deltaTime;
		
		if(_time >= _limitTime){
			if(_msgManager != null)
				_msgManager.removedMessageBox (this.gameObject);
		}
	}
	
	public void setManager(MessageManager manager){
		_msgManager = manager;
	}

	public void setMessage(int type, bool isMyMessage){
		_myBG.SetActive (isMyMessage);
		_enemyBG.SetActive (!isMyMessage);
		_imgIcon.sprite = _sprIconList [type];
	}
}
