public class Def
{
	// Also the order of ItemBoxManager's boxes and the item flag bits of a replay packet.
	public enum ITEM_TYPE
	{
		SIZE_UP,
		NO_GUTTER,
		BONUS_PIN,
		TWIN_BALL,
		GHOST_BALL,
	}

	public enum POPUP_CHOICE_STATE
	{
		SHORTAGE_DIAMOND,
	}
}
