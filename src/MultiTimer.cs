using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's time to throw in MULTI; when it runs out the round is skipped.
/// </summary>
public class MultiTimer : MonoBehaviour
{
	[SerializeField]
	private float _limitTime = 15f;
	[SerializeField]
	private Text _timeText;

	private float _time;
	private bool _isCheck = false;

	void Update()
	{
		if( !_isCheck )
		{
			return;
		}

		_time -= Time.deltaTime;

		if( _time <= 0 )
		{
			_time = 0;
			_isCheck = false;
			showTime();

			GameManager.Instance.isSkipRound = true;
			Game.Instance.skipRound();
			return;
		}

		showTime();
	}

	public void startCheck()
	{
		_time = _limitTime;
		_isCheck = true;
		showTime();
	}

	public void stopCheck()
	{
		_isCheck = false;
	}

	void showTime()
	{
		_timeText.text = Mathf.CeilToInt( _time ).ToString();
	}
}
