using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown when the match ends: the final scores, and the saved unfinished match of this mode is
/// deleted so that the next start does not resume it.
/// </summary>
public class GameOverPopup : MonoBehaviour
{
	[SerializeField]
	private Text _scoreText;

	void OnEnable()
	{
		GameManager.GameModeType mode = GameManager.Instance.gameMode;

		if( mode == GameManager.GameModeType.OFFLINE || mode == GameManager.GameModeType.MULTI )
		{
			_scoreText.text = string.Format( "PLAYER 1  {0}\n{1}  {2}", Game.Instance.getTotalScore( 1 ),
				mode == GameManager.GameModeType.MULTI ? GameManager.Instance.enemyName : "PLAYER 2", Game.Instance.getTotalScore( 2 ) );
		}
		else
		{
			_scoreText.text = string.Format( "SCORE  {0}", GameManager.Instance.isBonusStage ? Game.Instance.getBonusTotalPin() : Game.Instance.getTotalScore( 1 ) );
		}

		string path = null;

		if( mode == GameManager.GameModeType.STAGE )
		{
			path = string.Format( "{0}{1}", Application.persistentDataPath, "/temp_stage.dat" );
		}
		else if( mode == GameManager.GameModeType.OFFLINE )
		{
			path = string.Format( "{0}{1}", Application.persistentDataPath, "/temp_offline.dat" );
		}

		if( File.Exists( path ) )
		{
			File.Delete( path );
		}
	}
}
