/*
 * Checks MapTools round trips: editor fields set through call lines are written to stage and frame
 * files and read back, and CSV sheets are converted into the same files. tools() points
 * Application.dataPath at the run folder and creates the four Resources subfolders, so every file
 * is written inside the test's own temporary folder.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class MapTests
{
	// The lane scene with a Resources folder of the test's own, as the editor's Assets would be.
	static MapTools tools()
	{
		Play.Start( GameManager.GameModeType.STAGE );
		// The main scene appears after three seconds, so this wait must come before MapTools is
		// looked up.
		Play.Do( "wait 3.2" );
		Application.dataPath = Path.Combine( Play.Dir, "data" );
		foreach( string folder in new[] { "Map", "Frame", "BMap", "BFrame" } )
		{
			Directory.CreateDirectory( Path.Combine( Application.dataPath, "Resources", folder ) );
		}
		return Object.FindObjectOfType<MapTools>();
	}

	[Fact]
	public void SavedStagesAndFramesLoadBackWithTheirObstacles()
	{
		MapTools mapTools = tools();
		Play.Do( "call MapTools._level 9", "call MapTools._selectFrame 2", "call MapTools._frameCount 4", "call MapTools._score 10,20,30,40",
			"call MapTools.set_bgType BG_Normal3", "call MapTools._createObstacleType Pillar", "call MapTools.createDefaultObstacle" );
		Obstacle made = mapTools.GetComponentInChildren<Obstacle>();
		made.transform.localPosition = new Vector3( 1, 1, 40 );
		made._action = Obstacle.ObstacleActionType.MOVE;
		made.setTargetPosition( new Vector3( -1, 1, 40 ) );
		made.setExtraValue( 2 );
		made.setStopTime( 0.5f );
		// Generating and then clearing leaves no obstacle, so whatever appears after the load
		// comes from the file.
		Play.Do( "call MapTools.generateMapfile", "call MapTools.clearAllObstacles" );
		Assert.Null( mapTools.GetComponentInChildren<Obstacle>() );

		Play.Do( "call MapTools.loadMapFile" );
		Obstacle loaded = mapTools.GetComponentInChildren<Obstacle>();
		Assert.Equal( Obstacle.ObstacleType.Pillar, loaded._type );
		Assert.Equal( Obstacle.ObstacleActionType.MOVE, loaded._action );
		Assert.Equal( new Vector3( -1, 1, 40 ), loaded.getTargetPosition() );
		Assert.Equal( 0.5f, loaded.getStopTime() );
		Assert.Equal( BGType.BG_Normal3, mapTools.getBGType() );
		Assert.Equal( 10, GameManager.Instance.stageScore1 );
		Assert.Equal( 4, Game.Instance.defaultMaxFrame );
		// After the load two background children exist. One second later the obstacle moving from
		// x 1 toward -1 sits near x 0.
		Assert.Equal( 2, GameObject.Find( "Backgrounds" ).transform.childCount );
		Play.Do( "wait 1" );
		Assert.Equal( 0f, loaded.transform.localPosition.x, 1 );

		// Setting the chip to 0 after writing, then reading 3 back, shows the value came from the
		// file. The perfect reward is the fourth type listed, and the bonus flag sends the frame
		// file to BFrame, named level_frame, here 9_2.
		Play.Do( "call MapTools._isBonusStage true", "call MapTools._rewardChip 3", "call MapTools._rewardType DIAMOND,SIZE_UP,NO_GUTTER,GHOST_BALL",
			"call MapTools.generateMapfile", "call MapTools._rewardChip 0", "call MapTools.loadMapFile" );
		Assert.Equal( 3, GameManager.Instance.bonusRewardChip );
		Assert.Equal( RewardType.GHOST_BALL, GameManager.Instance.bonusRewardTypePerfect );
		Assert.True( File.Exists( Application.dataPath + "/Resources/BFrame/9_2.bytes" ) );
	}

	[Fact]
	public void SheetsConvertIntoStageAndFrameFiles()
	{
		MapTools mapTools = tools();
		File.WriteAllText( Application.dataPath + "/Resources/Stage.csv", "level,frames,bg,lane\n5,3,BG_Normal4,Lane_Normal2,11,1,22,2,33,3,44,4\n" );
		File.WriteAllText( Application.dataPath + "/Resources/Obstacle.csv", "level,frame\n5,1,Block,MOVE,1,0.5,30,0,0,0,1,1,1,2,0,-60,3,1\n"
			+ "5,2,,,,,,,,,,,,,,,,,Pillar,NONE,-1,1,40,0,0,0,1,1,1,0,0,-60,0,0\n" );
		// The stage row for level 5 gives 3 frames, a background and a lane, then value pairs
		// whose second score is 22. The obstacle rows give the level, the frame, then blocks of
		// fields per obstacle.
		Play.Do( "call MapTools.convertStage", "call MapTools.convertFrame" );
		mapTools.loadStageData( 5, false );
		// Frame index 0 reads the sheet row numbered 1, so the position comes from the 1, 0.5, 30
		// that follow the type and action.
		mapTools.loadFrameData( 5, 0, false );
		Assert.Equal( 22, GameManager.Instance.stageScore2 );
		Assert.Equal( 3, Game.Instance.defaultMaxFrame );
		Assert.Equal( LaneType.Lane_Normal2, mapTools.getLaneType() );
		Obstacle obstacle = mapTools.GetComponentInChildren<Obstacle>();
		Assert.Equal( new Vector3( 1, 0.5f, 30 ), obstacle.transform.localPosition );
		Assert.Equal( new Vector3( 3, 0.5f, 30 ), obstacle.getTargetPosition() );
		Assert.Equal( 3f, obstacle.getExtraValue() );

		// A row whose first block is blank still loads the block after it.
		mapTools.loadFrameData( 5, 1, false );
		Assert.Equal( Obstacle.ObstacleType.Pillar, mapTools.GetComponentInChildren<Obstacle>()._type );
	}
}
