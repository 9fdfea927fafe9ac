/// <summary>
/// The network layer is not part of this code; only its packet ids are used here.
/// </summary>
public class RakNetManager
{
	public enum PacketID
	{
		MULTI_ITEM_USE,
	}
}
