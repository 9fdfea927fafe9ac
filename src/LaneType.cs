/// <summary>
/// Index into MapTools._laneList; OFFLINE picks one of the first five at random.
/// </summary>
public enum LaneType
{
	Lane_Normal1 = 0,
	Lane_Normal2,
	Lane_Normal3,
	Lane_Normal4,
	Lane_Normal5,
	Lane_Bonus1,
}
