/*
 * Each time the panel is enabled, fills in both players' names and win rates. It then checks the
 * opponent's connection once per second until disabled. The opponent shows the bad icon when ping
 * delay reaches 20 against a human opponent.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MultiInfoDataManager : MonoBehaviour
{
	[SerializeField]
	private Text _myName;
	[SerializeField]
	private Text _enemyName;
	[SerializeField]
	private Text _myWinrate;
	[SerializeField]
	private Text _enemyWinrate;
	[SerializeField]
	private Image _myNetworkStatus;
	[SerializeField]
	private Image _enemyNetworkStatus;
	[SerializeField]
	private Sprite _sprNetworkOk;
	[SerializeField]
	private Sprite _sprNetworkBad;

	private void OnEnable()
	{
		_myName.text = GameManager.Instance.myName;
		_enemyName.text = GameManager.Instance.enemyName;

		float winrate = 0;
		// Guards against dividing by zero; with no games played the rate shows 0%.
		if (PlayerInfo.Instance.totalPlay > 0)
		{
			winrate = (float)PlayerInfo.Instance.win / PlayerInfo.Instance.totalPlay;
		}
		// The ratio times 100 is rounded to a whole number, e.g. 7 wins of 9 shows 78%.
		_myWinrate.text = string.Format("WIN%\n{0:##0}%", winrate * 100);

		winrate = 0;
		if (GameManager.Instance.enemyTotalPlay > 0)
		{
			winrate = (float)GameManager.Instance.enemyWin / GameManager.Instance.enemyTotalPlay;
		}
		_enemyWinrate.text = string.Format("WIN%\n{0:##0}%", winrate * 100);

		_myNetworkStatus.sprite = _sprNetworkOk;
		_enemyNetworkStatus.sprite = _sprNetworkOk;

		StartCoroutine(checkNetworkStatus());
	}

	private void OnDisable()
	{
		// Stops the polling loop started in OnEnable.
		StopAllCoroutines();
	}

	private IEnumerator checkNetworkStatus()	// 상대방 와이파이 상황 체크
	{
		while (true)
		{
			if (GameManager.Instance.pingDelayTime >= 20 && GameManager.Instance.isComputer == false)
			{
				_enemyNetworkStatus.sprite = _sprNetworkBad;
			}
			else
			{
				_enemyNetworkStatus.sprite = _sprNetworkOk;
			}
			yield return new WaitForSeconds(1f);
		}
	}
}
