/*
 * Drives one item button in play: it shows either how many of its item are held or a diamond
 * price, spends one held item when pressed, and otherwise opens the shared purchase popup. Counts
 * are read from PlayerInfo and effects are sent to Game. The count is read again whenever the box
 * is enabled and whenever the diamond total changes, through a delegate added in OnEnable and
 * removed in OnDisable. In multiplayer mode the button is also locked when no item is held and the
 * diamonds do not cover the price.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemBox : MonoBehaviour {
	[SerializeField] private Image _imgIcon;
	[SerializeField] private Sprite _sprIconOn;
	[SerializeField] private Sprite _sprIconOff;
	[SerializeField] private Button _button;
	[SerializeField] private Text _count;
	[SerializeField] private Image _priceIcon;
	[SerializeField] private Sprite _spriteDiamond;
	[SerializeField] private Image _priceBtn;
	[SerializeField] private int _price;
	[SerializeField] private Sprite _spriteBtnUse;
	[SerializeField] private Sprite _spriteBtnDiamond;
	[SerializeField] private ItemBoxManager _manager;
	[SerializeField] private Image _imgHint;
	[SerializeField] private Sprite _sprHintOn;
	[SerializeField] private Sprite _sprHintOff;
	[SerializeField] private ItemDescription _itemDescription;
	[SerializeField] private int _descriptionId;
	[SerializeField] private ItemPurchase _itemPurchase;
	[SerializeField] private AudioClip _soundButton;
	[SerializeField] private AudioClip _soundUseItem;
	
	public Def.ITEM_TYPE _itemType;

	private void OnEnable()
	{
		// Paired with the removal in OnDisable, so a disabled box gets no diamond updates.
		PlayerInfo.Instance.diamondDelegate += changedDiamond;
		refreshButton();
	}
	
	public void OnDisable()
	{
		PlayerInfo.Instance.diamondDelegate -= changedDiamond;
		// Hiding the box also hides its purchase popup, so a popup opened from this box is not
		// left on screen.
		_itemPurchase.gameObject.SetActive(false);
	}
	
	// 아이템 개수에 따라서 아이템 버튼을 비활성화 영역을 매네지먼트.
	private void refreshButton()
	{
		int count = 0;
		
		switch(_itemType)
		{
		case Def.ITEM_TYPE.SIZE_UP:
			count = PlayerInfo.Instance.Item_SizeUp;
			break;
		case Def.ITEM_TYPE.NO_GUTTER:
			count = PlayerInfo.Instance.Item_NoGutter;
			break;
		case Def.ITEM_TYPE.BONUS_PIN:
			// In a bonus stage the bonus pin box hides itself, but its count is still read and set
			// below.
			if(GameManager.Instance.isBonusStage)
			{
				gameObject.SetActive(false);
			}
			else
			{
				gameObject.SetActive(true);
			}
			
			count = PlayerInfo.Instance.Item_BonusPin;
			break;
		case Def.ITEM_TYPE.TWIN_BALL:
			count = PlayerInfo.Instance.Item_TwinBall;
			break;
		case Def.ITEM_TYPE.GHOST_BALL:
			count = PlayerInfo.Instance.Item_GhostBall;
			break;
		}
		
		setCount(count);
	}
	
	// 아이템 사용
	public void useItem()
	{
		SoundManager.PlaySound(_soundButton, 1.0f);
		
		int count = 0;
		switch(_itemType)
		{
		case Def.ITEM_TYPE.SIZE_UP:
			
			if(PlayerInfo.Instance.Item_SizeUp > 0)
			{
				SoundManager.PlaySound(_soundUseItem, 1.0f);
				
				Game.Instance.item_SizeUp(true);
				// Prefix decrement stores the reduced count and passes the new value on, so 3 held
				// becomes 2 shown.
				count = --PlayerInfo.Instance.Item_SizeUp;
				// In multiplayer mode, setCount at the end of this method makes the button
				// interactable again if items remain or the diamonds cover the price.
				_button.interactable = false;
				
				if(GameManager.Instance.gameMode == GameManager.GameModeType.MULTI)
				{
					byte[] msg = {(byte)RakNetManager.PacketID.MULTI_ITEM_USE, (byte)_itemType};
				}
			}
			else
			{
				// With none held, count stays 0, so setCount shows the diamond price.
				showPurchasePopup();
			}
			break;
		case Def.ITEM_TYPE.NO_GUTTER:
			if(PlayerInfo.Instance.Item_NoGutter > 0)
			{
				SoundManager.PlaySound(_soundUseItem, 1.0f);
				
				Game.Instance.item_gutterBlocker(true);
				count = --PlayerInfo.Instance.Item_NoGutter;
				_button.interactable = false;
				
				if(GameManager.Instance.gameMode == GameManager.GameModeType.MULTI)
				{
					byte[] msg = {(byte)RakNetManager.PacketID.MULTI_ITEM_USE, (byte)_itemType};
				}
			}
			else
			{
				showPurchasePopup();
			}
			break;
		case Def.ITEM_TYPE.BONUS_PIN:
			if(PlayerInfo.Instance.Item_BonusPin > 0)
			{
				// If no bonus pin can be placed, nothing is spent, no use sound plays and the held
				// count is shown unchanged.
				if(Game.Instance.isBonusScorePinAble())
				{
					SoundManager.PlaySound(_soundUseItem, 1.0f);
					
					Game.Instance.item_randomBonusPin(true);
					count = --PlayerInfo.Instance.Item_BonusPin;
					_button.interactable = false;
					
					if(GameManager.Instance.gameMode == GameManager.GameModeType.MULTI)
					{
						byte[] msg = {(byte)RakNetManager.PacketID.MULTI_ITEM_USE, (byte)_itemType};
					}
				}
				else
				{
					count = PlayerInfo.Instance.Item_BonusPin;
				}
			}
			else
			{
				showPurchasePopup();
			}
			break;
		case Def.ITEM_TYPE.TWIN_BALL:
			if(PlayerInfo.Instance.Item_TwinBall > 0)
			{
				SoundManager.PlaySound(_soundUseItem, 1.0f);
				
				Game.Instance.item_twinBall(true);
				count = --PlayerInfo.Instance.Item_TwinBall;
				_button.interactable = false;
				
				if(GameManager.Instance.gameMode == GameManager.GameModeType.MULTI)
				{
					byte[] msg = {(byte)RakNetManager.PacketID.MULTI_ITEM_USE, (byte)_itemType};
				}
			}
			else
			{
				showPurchasePopup();
			}
			break;
		case Def.ITEM_TYPE.GHOST_BALL:
			if(PlayerInfo.Instance.Item_GhostBall > 0)
			{
				SoundManager.PlaySound(_soundUseItem, 1.0f);
				
				Game.Instance.item_ghostBall(true);
				count = --PlayerInfo.Instance.Item_GhostBall;
				_button.interactable = false;
				
				if(GameManager.Instance.gameMode == GameManager.GameModeType.MULTI)
				{
					byte[] msg = {(byte)RakNetManager.PacketID.MULTI_ITEM_USE, (byte)_itemType};
				}
			}
			else
			{
				showPurchasePopup();
			}
			break;
		}
		
		setCount(count);
	}
	
	private void showPurchasePopup()
	{
		_itemPurchase.gameObject.SetActive(true);
		_itemPurchase.setPurchaseType(_itemType, _price);
	}
	
	// 개수 셋
	private void setCount(int count){
		if(count > 0){
			_count.text = count.ToString();
			_priceIcon.enabled = false;
			_priceBtn.sprite = _spriteBtnUse;
		}else{
			// i6 변경 - 아이템 개수 보유 여부에 관계없이 항상 다이아몬드 구매 비용 보여주도록
			_count.text = 100.ToString();
			_priceIcon.enabled = true;
			Vector2 pos = _priceIcon.rectTransform.anchoredPosition;
			pos.x = -(_count.preferredWidth*0.5f)-(_priceIcon.rectTransform.rect.width*0.5f);
			_priceIcon.rectTransform.anchoredPosition = pos;
			
			_count.text = string.Format("{0}", _price);
			_priceBtn.sprite = _spriteBtnDiamond;
			_priceIcon.sprite = _spriteDiamond;
		}
		
		// Interactability and the icon sprite change here only in multiplayer mode; other modes
		// leave them as they were.
		if(GameManager.Instance.gameMode == GameManager.GameModeType.MULTI)
		{
			// 보유 아이템 없고 다이아도 없으면 버튼 비활성화 - 구매 처리귀찮아서 막아두기만 하는걸로.
			if (count <= 0 && _price > PlayerInfo.Instance.Diamond)
			{
				_button.interactable = false;
				_imgIcon.sprite = _sprIconOff;
			}
			else
			{
				_button.interactable = true;
				_imgIcon.sprite = _sprIconOn;
			}
		}
	}
	
	// 버튼 상태를 초기화 한다.
	public void reset(){
		_button.interactable = true;
	}
	
	// 버튼 활성화 여부 설정 (pause 버튼과 겹쳐서 아이콘 변경 임시 처리)
	public void setHintButton(bool isEnable){
		_imgHint.sprite = (isEnable == false)?_sprHintOff:_sprHintOn;
	}
	
	// 아이템 설명을 보여준다
	public void showDiscription(){
		SoundManager.PlaySound(_soundButton, 1.0f);
		// The hint icon is lit here and setHintButton is handed to the description popup, which
		// calls it with false when it closes or when another box takes it over.
		setHintButton(true);
		_itemDescription.gameObject.SetActive(true);
		_itemDescription.setItemDescription(_descriptionId, setHintButton);
	}

	public void disableItemButton()
	{
		_button.interactable = false;
	}
	
	// 다이아가 바뀌었다.
	public void changedDiamond(int diamond){
		// The new total is ignored; refreshButton reads every value again, including the
		// multiplayer affordability check.
		refreshButton();
	}
}
