/// <summary>
/// What a bonus stage gives at each goal score: diamonds or one of the five items.
/// </summary>
public enum RewardType
{
	DIAMOND = 0,
	SIZE_UP,
	NO_GUTTER,
	BONUS_PIN,
	TWIN_BALL,
	GHOST_BALL,
}
