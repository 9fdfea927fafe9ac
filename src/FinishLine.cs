using UnityEngine;

/// <summary>
/// A trigger across the lane behind the pins. The computer's throw and a replay move the ball by
/// MovePosition and never reach MoveBall's slow-ball check, so this is what ends their roll.
/// </summary>
public class FinishLine : MonoBehaviour
{
	void OnTriggerEnter( Collider other )
	{
		if( other.gameObject.GetComponent<MoveBall>() != null )
		{
			Game.Instance.onFinishLine();
		}
	}
}
