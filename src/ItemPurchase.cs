/*
 * Shows a purchase dialog for one item, set up by ItemBox with the item type and its diamond
 * price. On confirm it either opens a diamond shortage popup or deducts the price and applies the
 * item's effect through Game at once, then closes. Held item counts are not changed by a purchase.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemPurchase : MonoBehaviour {
	
	[SerializeField] private Image _purchaseIcon;
	[SerializeField] private Text _priceText;
	
	[SerializeField] private Sprite _bonusPin;
	[SerializeField] private Sprite _ghostBall;
	[SerializeField] private Sprite _noGutter;
	[SerializeField] private Sprite _twinBall;
	[SerializeField] private Sprite _sizeUp;

	[SerializeField] private AudioClip _soundButton;

	private int _price;
	private Def.ITEM_TYPE _purchaseItemType = Def.ITEM_TYPE.BONUS_PIN;
	
	/// <summary>
	/// 구매할 수 있는 아이템이 없을 때 타입에 맞는 Icon과 Price를 설정해준다.
	/// </summary>
	public void setPurchaseType(Def.ITEM_TYPE itemtype, int price)
	{
		_purchaseItemType = itemtype;
		
		switch(_purchaseItemType)
		{
		case Def.ITEM_TYPE.SIZE_UP:
			_purchaseIcon.sprite = _sizeUp;
			break;
		case Def.ITEM_TYPE.NO_GUTTER:
			_purchaseIcon.sprite = _noGutter;
			break;
		// Any type not listed, BONUS_PIN included, shows the bonus pin icon, matching the field's
		// starting value.
		default:
			_purchaseIcon.sprite = _bonusPin;
			break;
		case Def.ITEM_TYPE.TWIN_BALL:
			_purchaseIcon.sprite = _twinBall;
			break;
		case Def.ITEM_TYPE.GHOST_BALL:
			_purchaseIcon.sprite = _ghostBall;
			break;
		}
		
		_purchaseIcon.SetNativeSize();
		
		_price = price;
		_priceText.text = _price.ToString();
	}
	
	/// <summary>
	/// 아이템 구매 처리를 닫는다.
	/// </summary>
	public void close()
	{
		SoundManager.PlaySound(_soundButton, 1.0f);
		
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// 아이템 구매 버튼을 클릭했을 때 아이템 개수를 체크한다.
	/// </summary>
	public void OnClick()
	{
		SoundManager.PlaySound(_soundButton, 1.0f);
		
		// A price equal to the diamond total is allowed and leaves zero diamonds.
		if(_price > PlayerInfo.Instance.Diamond)
		{
			UIManager.Instance.showPopup("ChoicePopup", (int)Def.POPUP_CHOICE_STATE.SHORTAGE_DIAMOND, false);
		}
		else
		{
			PlayerInfo.Instance.Diamond -= _price;
			
			switch(_purchaseItemType)
			{
			case Def.ITEM_TYPE.SIZE_UP:
				Game.Instance.item_SizeUp(true);
				Game.Instance.disableItemButton(_purchaseItemType);
				break;
			case Def.ITEM_TYPE.NO_GUTTER:
				Game.Instance.item_gutterBlocker(true);
				Game.Instance.disableItemButton(_purchaseItemType);
				break;
			case Def.ITEM_TYPE.BONUS_PIN:
				Game.Instance.item_randomBonusPin(true);
				
				// The bonus pin button is disabled only when no further bonus pin can be placed,
				// so another can still be bought otherwise.
				if(!Game.Instance.isBonusScorePinAble())
				{
					Game.Instance.disableItemButton(_purchaseItemType);
				}
				break;
			case Def.ITEM_TYPE.TWIN_BALL:
				Game.Instance.item_twinBall(true);
				Game.Instance.disableItemButton(_purchaseItemType);
				break;
			case Def.ITEM_TYPE.GHOST_BALL:
				Game.Instance.item_ghostBall(true);
				Game.Instance.disableItemButton(_purchaseItemType);
				break;
			}
		
			close();
		}
	}
}
