/// <summary>
/// Index into MapTools._backgroundList; OFFLINE picks one of the first five at random.
/// </summary>
public enum BGType
{
	BG_Normal1 = 0,
	BG_Normal2,
	BG_Normal3,
	BG_Normal4,
	BG_Normal5,
	BG_Bonus1,
}
