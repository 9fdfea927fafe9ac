using UnityEngine;
using UnityEngine.UI;

public class TutorialPopup : MonoBehaviour
{
	public enum TUTORIAL_STEP
	{
		NONE,
		BALL_POSITION,
		TOUCH,
		TILT,
	}

	[SerializeField]
	private Text _hintText;

	/// <summary>
	/// Shows the hint of the step; NONE closes the popup and ends the player's first game tutorial.
	/// </summary>
	public void setStep( TUTORIAL_STEP step )
	{
		switch( step )
		{
		case TUTORIAL_STEP.NONE:
			PlayerInfo.Instance.isFirstIngame = false;
			gameObject.SetActive( false );
			break;
		case TUTORIAL_STEP.BALL_POSITION:
			_hintText.text = "DRAG LEFT OR RIGHT TO PLACE THE BALL";
			break;
		case TUTORIAL_STEP.TOUCH:
			_hintText.text = "PULL DOWN TO SWING BACK, THEN SWIPE UP TO THROW";
			break;
		case TUTORIAL_STEP.TILT:
			_hintText.text = "TILT THE PHONE TO STEER THE BALL";
			break;
		}
	}
}
