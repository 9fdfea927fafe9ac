/*
 * Shows a timed item tooltip: the text is looked up by id, the background is sized to fit it, and
 * the tooltip closes itself after 2.5 seconds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ItemDescription : MonoBehaviour {
	[SerializeField] private Image _background;
	[SerializeField] private Text _itemDescription;
	private helpButtonHandler _callback;

	public delegate void helpButtonHandler(bool isEnable);

	// 아이템 설명 텍스트를 셋팅한다.
	public void setItemDescription(int descriptionId, helpButtonHandler callback){
		// The previous owner's callback gets false before it is replaced, so only one hint icon
		// stays lit.
		if(_callback != null)
		{
			_callback(false);
			_callback = null;
		}
		_callback = callback;
		
		// 툴팁을 보여 주고 설명 텍스트를 셋팅한다.
		StopAllCoroutines();
		// Stopping the old timer first gives each new description the full 2.5 seconds.
		StartCoroutine(closePopup());
		
		_itemDescription.text = XmlLocalization.GetValue(descriptionId);
		// 크기 셋팅
		setWindowSize();
	}
	
	public void close(){
		if(_callback != null)
		{
			_callback(false);
			_callback = null;
		}
		
		gameObject.SetActive(false);
	}
	
	// 통 크기를 조정해 준다.
	private void setWindowSize(){
		float w = _itemDescription.preferredWidth;
		float h = _itemDescription.preferredHeight;
		
		// Width is clamped to the text rect, then 50 is added: a preferred width of 300 in a 250
		// rect gives 300.
		if(w>_itemDescription.rectTransform.rect.width){
			w = _itemDescription.rectTransform.rect.width;
		}
		
		w+=50;
		h+=50;
		
		_background.rectTransform.sizeDelta = new Vector2(w, h);
	}

	// 잠시 후 툴팁을 닫는다.
	IEnumerator closePopup (){
		yield return new WaitForSeconds(2.5f);
		close();
	}
}
