/*
 * Holds the item boxes and the shared description and purchase popups. It closes both popups
 * whenever it is enabled and passes reset or disable requests on to the boxes.
 */
using UnityEngine;

public class ItemBoxManager : MonoBehaviour {
	bool _isDescription = false;
	[SerializeField] private ItemBox[] _itemBoxList;
	[SerializeField] private ItemDescription _descriptionPopup;
	[SerializeField] private ItemPurchase _purchasePopup;
	
	public bool isDescription{
		get{return _isDescription;}
		set{_isDescription = value;}
	}

	private void OnEnable()
	{
		_descriptionPopup.close();
		_purchasePopup.close();
	}
	
	// 아이템 툴팁 활성화 여부를 설정한다.
	public void setDescription(){
		_isDescription = !isDescription;
	}
	
	// 버튼 상태를 모두 초기화
	public void reset(){
		for(int i=0; i<_itemBoxList.Length; i++){
			_itemBoxList[i].reset();
		}
	}

	// 버튼 상태를 비활성화
	public void disableItemButton(Def.ITEM_TYPE type)
	{
		// Relies on _itemBoxList holding at least five boxes in this order: size up, no gutter,
		// bonus pin, twin ball, ghost ball.
		switch(type)
		{
		case Def.ITEM_TYPE.SIZE_UP:
			_itemBoxList[0].disableItemButton();
			break;
		case Def.ITEM_TYPE.NO_GUTTER:
			_itemBoxList[1].disableItemButton();
			break;
		case Def.ITEM_TYPE.BONUS_PIN:
			_itemBoxList[2].disableItemButton();
			break;
		case Def.ITEM_TYPE.TWIN_BALL:
			_itemBoxList[3].disableItemButton();
			break;
		case Def.ITEM_TYPE.GHOST_BALL:
			_itemBoxList[4].disableItemButton();
			break;
		}
	}
}
