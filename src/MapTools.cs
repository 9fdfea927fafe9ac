/*
 * Edits, saves and loads stage layouts made of a stage record (background, lane, frame count, four
 * score/reward pairs and, for bonus stages, a reward chip and four reward types) and one obstacle
 * list per frame. Both are stored as '|'-joined text, written with BinaryWriter as a character
 * count followed by the characters under Application.dataPath/Resources, and read back as
 * TextAssets through Resources.Load. Loading rebuilds the scene: background and lane prefabs go
 * under _backgroundParents, and obstacles are instantiated as children of this object. If either
 * the _isBonusStage field or the bonus argument is true, the BMap and BFrame folders are used.
 * convertStage and convertFrame turn the Stage and Obstacle CSV assets into the same map and frame
 * files.
 */
using UnityEngine;
using System;
using System.IO;

public class MapTools : MonoBehaviour {
	[HideInInspector]
	public int _level;
	[HideInInspector]
	public bool _isBonusStage = false;
	[SerializeField]
	private GameObject[] _obstacleList;
	[SerializeField]
	private GameObject _backgroundParents;
	[SerializeField]
	private GameObject[] _backgroundList;
	[SerializeField]
	private GameObject[] _laneList;
	BGType _bgType;
	LaneType _laneType;
	[HideInInspector]
	public Obstacle.ObstacleType _createObstacleType;
	[HideInInspector]
	public int _rewardChip = 0;
	[HideInInspector]
	public int[] _score = new int[4];
	[HideInInspector]
	public int[] _reward = new int[4];
	[HideInInspector]
	public RewardType[] _rewardType = new RewardType[4];
	[HideInInspector]
	public int _selectFrame;
	/// <summary>
	/// Number of frames in the stage, saved in the stage record; _selectFrame chooses which frame
	/// file is saved or loaded.
	/// </summary>
	[HideInInspector]
	public int _frameCount = 3;

	[HideInInspector]
	public BGType bgType {
		get { return _bgType; }
		set { _bgType = value; }
	}
	[HideInInspector]
	public LaneType laneType {
		get { return _laneType; }
		set { _laneType = value; }
	}

	/// <summary>
	/// Writes the stage record for _level and the obstacle file for the current _selectFrame only;
	/// files for other frames are left as they are.
	/// </summary>
	public void generateMapfile(){
		saveStageData();
		saveFrameData();
	}

	void saveStageData(){
		string mapText = string.Empty;
		
		// Field order is the file format, because loadStageData reads by position: bg is 0, lane
		// 1, frame count 2, score/reward pairs 3 to 10 and bonus data 11 to 15.
		mapText = string.Format("{0}", _bgType.ToString());
		mapText = string.Format("{0}|{1}", mapText, _laneType.ToString());
		mapText = string.Format("{0}|{1}", mapText, _frameCount.ToString ());
		
		for(int i = 0; i < 4; i++){
			mapText = string.Format("{0}|{1}|{2}", mapText, _score[i], _reward[i]);
		}

		// Bonus fields go after the common eleven, so a normal record stays eleven fields long.
		if(_isBonusStage){
			mapText = string.Format("{0}|{1}", mapText, _rewardChip);
			for(int i = 0; i < 4; i++){
				mapText = string.Format("{0}|{1}", mapText, _rewardType[i]);
			}
		}

		string path = string.Empty;
		if(_isBonusStage){
			getFilePath("BMap/" + _level.ToString() + ".bytes", out path);
		}
		else{
			getFilePath("Map/" + _level.ToString() + ".bytes", out path);
		}
		// FileMode.Create overwrites any existing file with that name.
		FileStream fs = new FileStream(path, FileMode.Create);
		BinaryWriter bw = new BinaryWriter(fs);
		
		char[] buff = mapText.ToCharArray();
		int buffLength = mapText.Length;
		
		// The length is a character count, not a byte count; the loaders pass it to ReadChars,
		// which decodes that many characters, so writer and reader must stay paired this way.
		bw.Write(buffLength);
		bw.Write(buff);
		bw.Close(); fs.Close();
	}

	void saveFrameData(){
		String obsText = String.Empty;
		
		// Every Obstacle under this object is saved in hierarchy order, eight fields each. With
		// none, an empty string of length 0 is written, and loadFrameData then spawns nothing.
		Obstacle[] obstacles = gameObject.GetComponentsInChildren<Obstacle>();
		for(int i = 0; i < obstacles.Length; i++){
			if(i == 0){
				obsText = string.Format("{0}", obstacles[i]._type.ToString());
			}
			else {
				obsText = string.Format("{0}|{1}", obsText, obstacles[i]._type.ToString());
			}
			
			obsText = string.Format("{0}|{1}", obsText, obstacles[i]._action.ToString());
			// Vector3.ToString("G9") gives "(x, y, z)" with every digit a float holds, so a save
			// and reload keeps each obstacle where it was.
			obsText = string.Format("{0}|{1}", obsText, obstacles[i].transform.localPosition.ToString("G9"));
			// Rotation and scale come from the Obstacle's own fields rather than its transform;
			// createObstacle and createDefaultObstacle fill those fields.
			obsText = string.Format("{0}|{1}", obsText, obstacles[i].obstacleRotation.ToString("G9"));
			obsText = string.Format("{0}|{1}", obsText, obstacles[i].obstacleScale.ToString("G9"));
			obsText = string.Format("{0}|{1}", obsText, obstacles[i].getTargetPosition().ToString("G9"));
			obsText = string.Format("{0}|{1}", obsText, obstacles[i].getExtraValue().ToString());
			obsText = string.Format("{0}|{1}", obsText, obstacles[i].getStopTime().ToString());
		}
		
		string path = string.Empty;
		if(_isBonusStage){
			getFilePath("BFrame/" + _level.ToString() + "_" + _selectFrame.ToString() + ".bytes", out path);
		}
		else{
			getFilePath("Frame/" + _level.ToString() + "_" + _selectFrame.ToString() + ".bytes", out path);
		}
		FileStream fs = new FileStream(path, FileMode.Create);
		BinaryWriter bw = new BinaryWriter(fs);
		
		char[] buff = obsText.ToCharArray();
		int buffLength = obsText.Length;
		
		bw.Write(buffLength);
		bw.Write(buff);
		bw.Close(); fs.Close();
	}
	
	void getFilePath(string filename, out string path){
		// The loaders' Resources.Load paths leave out both the Resources folder and the .bytes
		// extension, so a file written here as Map/5.bytes is read back as Map/5.
		path = string.Format("{0}/Resources/{1}", Application.dataPath, filename);
	}

	//ParseFunctions

	public void clearAllObstacles(){
		// DestroyImmediate removes the obstacles at once, so a load later in the same call finds
		// none of the old ones.
		Obstacle[] obstacleList = GetComponentsInChildren<Obstacle>();
		for(int i = 0; i < obstacleList.Length; i++){
			DestroyImmediate(obstacleList[i].gameObject);
		}
	}

	public void loadMapFile(){
		loadStageData (_level, _isBonusStage);
		loadFrameData (_level, _selectFrame, _isBonusStage);
	}

	public void loadStageData(int level, bool isBonusStage){
		string mapText = string.Empty;
		
		// Stores the level so that later saves and loadFrameData use it.
		_level = level;

		TextAsset txt;

		if(_isBonusStage || isBonusStage){
			txt = Resources.Load<TextAsset>(string.Format("BMap/{0}", _level));
		}
		else {
			txt = Resources.Load<TextAsset>(string.Format("Map/{0}", _level));
		}

		// A missing asset returns before removeAllBG runs, so the current background stays.
		if(txt == null) return;
		
		MemoryStream ms = new MemoryStream(txt.bytes);
		BinaryReader br = new BinaryReader(ms);
		int length = br.ReadInt32();
		char[] buff = br.ReadChars(length);
		br.Close();ms.Close();
		mapText = new string(buff);
		
		if(!string.IsNullOrEmpty(mapText)){
			string[] readStrings = mapText.Split(new char[] { '|'});
			
			removeAllBG();

			// Enum.Parse with ignoreCase true accepts the name in any case; a name that is not in
			// the enum throws.
			bgType = (BGType)Enum.Parse(typeof(BGType), readStrings[0], true);
			this.createBG(bgType);
			
			laneType = (LaneType)Enum.Parse(typeof(LaneType), readStrings[1], true);
			this.createLane(laneType);

			_frameCount = int.Parse(readStrings[2]);
			
			// Pair i sits at 3 + 2i and 4 + 2i: for i = 2 the score is at 7 and the reward at 8.
			for(int i = 0; i < 4; i++){
				_score[i] = int.Parse(readStrings[3 + i * 2]);
				_reward[i] = int.Parse(readStrings[4 + i * 2]);
			}

			if(_isBonusStage || isBonusStage){
				_rewardChip = int.Parse(readStrings[11]);
				for(int i = 0; i < 4; i++){
					// Unlike the other enum fields, this parse is case-sensitive.
					_rewardType[i] = (RewardType)Enum.Parse(typeof(RewardType), readStrings[12 + i]);
				}
			}
			// Outside play mode only this component's fields are filled. In play mode the values
			// also go to the GameManager and Game singletons, and both frame limits are set to the
			// saved count.
			if(Application.isPlaying){
				GameManager.Instance.stageScore1 = _score[0];
				GameManager.Instance.stageScore2 = _score[1];
				GameManager.Instance.stageScore3 = _score[2];
				GameManager.Instance.stageScorePerfect = _score[3];

				GameManager.Instance.stageReward1 = _reward[0];
				GameManager.Instance.stageReward2 = _reward[1];
				GameManager.Instance.stageReward3 = _reward[2];
				GameManager.Instance.stageRewardPerfect = _reward[3];

				if(_isBonusStage || isBonusStage){
					GameManager.Instance.bonusRewardChip = _rewardChip;
					GameManager.Instance.bonusRewardType1 = _rewardType[0];
					GameManager.Instance.bonusRewardType2 = _rewardType[1];
					GameManager.Instance.bonusRewardType3 = _rewardType[2];
					GameManager.Instance.bonusRewardTypePerfect = _rewardType[3];
				}

				Game.Instance.defaultMaxFrame = _frameCount;
				Game.Instance.currentMaxFrame = _frameCount;
			}
		}
	}

	public void createBG(BGType type){
		_bgType = type;
		// The enum's integer value indexes _backgroundList, so the list has to follow BGType
		// order. Background and lane share one parent so that removeAllBG clears both.
		GameObject bgPart = GameObject.Instantiate(_backgroundList[(int)type]);
		bgPart.transform.SetParent(_backgroundParents.transform);
		bgPart.transform.localPosition = Vector3.zero;
	}
	public void createLane(LaneType type){
		_laneType = type;
		GameObject lane = Instantiate(_laneList[(int)type]);
		lane.transform.SetParent(_backgroundParents.transform);
		lane.transform.localPosition = Vector3.zero;
	}
	public void removeAllBG(){
		// Counts down because DestroyImmediate detaches each child at once, which would shift the
		// indices in a forward loop.
		for (int i = _backgroundParents.transform.childCount - 1; i >= 0; i--)
		{
			DestroyImmediate (_backgroundParents.transform.GetChild(i).gameObject);
		}
	}

	public BGType getBGType(){
		return _bgType;
	}

	public LaneType getLaneType(){
		return _laneType;
	}

	public void loadFrameData(int level, int frame, bool isBonusStage){
		_level = level;
		_selectFrame = frame;

		// Old obstacles are cleared first, so a missing or empty frame file leaves the frame with
		// no obstacles.
		clearAllObstacles ();

		string frameText = string.Empty;
		TextAsset txt;
		if(_isBonusStage || isBonusStage){
			txt = Resources.Load<TextAsset>(string.Format("BFrame/{0}_{1}", _level, _selectFrame));
		}
		else{
			txt = Resources.Load<TextAsset>(string.Format("Frame/{0}_{1}", _level, _selectFrame));
		}

		if(txt == null) return;

		MemoryStream ms = new MemoryStream(txt.bytes);
		BinaryReader br = new BinaryReader(ms);
		int length = br.ReadInt32();
		char[] buff = br.ReadChars(length);
		br.Close();ms.Close();
		frameText = new string(buff);
		
		if(!string.IsNullOrEmpty(frameText)){
			string[] readStrings = frameText.Split(new char[] { '|'});
			// Each obstacle takes eight fields in saveFrameData order, and i steps by 8 to the
			// next one; for example, the second obstacle's position is at index 10.
			for(int i = 0; i < readStrings.Length; i += 8){
				Obstacle.ObstacleType type
				= (Obstacle.ObstacleType)Enum.Parse(typeof(Obstacle.ObstacleType), readStrings[i],true);
				
				Obstacle.ObstacleActionType actionType
				= (Obstacle.ObstacleActionType)Enum.Parse(typeof(Obstacle.ObstacleActionType), readStrings[i+1],true);
				
				Vector3 position = Vector3Parsing(readStrings[i+2]);
				Vector3 rotation = Vector3Parsing(readStrings[i+3]);
				Vector3 scale = Vector3Parsing(readStrings[i+4]);
				Vector3 targetPosition = Vector3Parsing(readStrings[i+5]);
				
				float actionTime = float.Parse(readStrings[i+6]);
				float stopTime = float.Parse(readStrings[i+7]);
				
				createObstacle(type, actionType, position, rotation, scale, targetPosition, actionTime, stopTime);
			}
		}
	}

	void createObstacle(Obstacle.ObstacleType type, Obstacle.ObstacleActionType actionType, Vector3 position, Vector3 rotation, Vector3 scale, Vector3 targetPosition, float actionTime, float stopTime){
		GameObject obstacle = Instantiate(_obstacleList[(int)type]);
		// Assigning transform.parent keeps the world pose, and localPosition is then set right
		// away, so the saved position is restored relative to this object.
		obstacle.transform.parent = this.gameObject.transform;
		obstacle.transform.localPosition = position;
		obstacle.GetComponent<Obstacle>().obstacleRotation = rotation;
		obstacle.GetComponent<Obstacle>().obstacleScale = scale;
		obstacle.GetComponent<Obstacle>().setTargetPosition (targetPosition);
		// The loaded position is also recorded as the obstacle's origin.
		obstacle.GetComponent<Obstacle>().setOriginPosition (position);
		obstacle.GetComponent<Obstacle>()._action = actionType;
		obstacle.GetComponent<Obstacle>().setExtraValue(actionTime);
		obstacle.GetComponent<Obstacle>().setStopTime(stopTime);
	}


	public GameObject createDefaultObstacle(){
		// The local position is set to the world position the prefab spawned at, and its world
		// rotation and scale are copied into the Obstacle so that a later save records them.
		GameObject obstacle = GameObject.Instantiate (_obstacleList[(int)_createObstacleType]);
		obstacle.transform.parent = this.gameObject.transform;
		obstacle.transform.localPosition = obstacle.transform.position;
		obstacle.GetComponent<Obstacle>().obstacleRotation = obstacle.transform.eulerAngles;
		obstacle.GetComponent<Obstacle>().obstacleScale = obstacle.transform.lossyScale;
		return obstacle;
	}
	//Convert Function

	private Vector3 Vector3Parsing(string parseData){
		// Drops the first and last characters (the parentheses) and splits on commas: '(1.5, 2,
		// 60)' gives '1.5', ' 2' and ' 60', and float.Parse accepts the leading spaces.
		string removeString = parseData.Substring (1, parseData.Length -2);
		string[] stringData = removeString.Split (new char[] {','});
		float x = float.Parse (stringData [0]);
		float y = float.Parse (stringData [1]);
		float z = float.Parse (stringData [2]);
		return new Vector3 (x, y, z);
	}

	private struct ObstacleData{
		public Obstacle.ObstacleType _type;
		public Obstacle.ObstacleActionType _action;
		public Vector3 _position;
		public Vector3 _rotation;
		public Vector3 _scale;
		public Vector3 _targetPosition;
		public float _extraValue;
		public float _stopTime;
	}
	
	public void convertStage(){
		TextAsset stageData = Resources.Load<TextAsset>("Stage");
		string[] stageStrings = stageData.text.Split(new char[] { '\n' });
		
		for (int i = 1; i < stageStrings.Length; i++){
			if(!string.IsNullOrEmpty(stageStrings[i])){
				string[] parsingData = stageStrings[i].Split(new char[] { ','});
				string mapText = string.Empty;
				
				// Reorders the columns into stage-record order; no bonus fields are written, and
				// output goes only to the Map folder.
				mapText = string.Format("{0}", parsingData[2]);
				mapText = string.Format("{0}|{1}", mapText, parsingData[3]);
				mapText = string.Format("{0}|{1}", mapText, parsingData[1]);
				
				for(int j = 0; j < 4; j++){
					mapText = string.Format("{0}|{1}|{2}", mapText, parsingData[4 + j*2], parsingData[5 + j*2]);
				}
				
				string path = string.Empty;
				getFilePath(string.Format("Map/{0}.bytes", parsingData[0]), out path);
				FileStream fs = new FileStream(path, FileMode.Create);
				BinaryWriter bw = new BinaryWriter(fs);
				
				char[] buff = mapText.ToCharArray();
				int buffLength = mapText.Length;
				
				bw.Write(buffLength);
				bw.Write(buff);
				bw.Close(); fs.Close();
			}
		}
	}
	
	public void convertFrame(){
		TextAsset obstacleData = Resources.Load<TextAsset>("Obstacle");
		// After the level in column 0 and the frame number in column 1, each line holds 16-column
		// obstacle blocks starting at column 2: type, action, position, rotation, scale, target
		// offset, extra value and stop time.
		string[] obstacleStrings = obstacleData.text.Split(new char[] { '\n' });
		
		for (int i = 1; i < obstacleStrings.Length; i++){
			if(!string.IsNullOrEmpty(obstacleStrings[i])){
				string[] parsingData = obstacleStrings[i].Split(new char[] { ','});
				string obsText = string.Empty;
				
				for(int j = 2; j < parsingData.Length; j+=16){
					// Blocks with an empty type column are skipped.
					if(!string.IsNullOrEmpty(parsingData[j])){
						// The first filled block starts the string, so blank blocks before it add
						// no '|'.
						if(string.IsNullOrEmpty(obsText)) {
							obsText = string.Format("{0}", parsingData[j]);
						}
						else {
							obsText = string.Format("{0}|{1}", obsText, parsingData[j]);
						}
						obsText = string.Format("{0}|{1}", obsText, parsingData[j+1]);
						obsText = string.Format("{0}|({1}, {2}, {3})", obsText, parsingData[j+2], parsingData[j+3], parsingData[j+4]);
						obsText = string.Format("{0}|({1}, {2}, {3})", obsText, parsingData[j+5], parsingData[j+6], parsingData[j+7]);
						obsText = string.Format("{0}|({1}, {2}, {3})", obsText, parsingData[j+8], parsingData[j+9], parsingData[j+10]);

						Vector3 targetPosition = Vector3.zero;
						// The target is stored as position plus offset, with a further 60 on z:
						// position (1, 0, 5) and offset (0, 0, 10) give (1, 0, 75).
						targetPosition.x = float.Parse(parsingData[j+2]) + float.Parse (parsingData[j+11]);
						targetPosition.y = float.Parse(parsingData[j+3]) + float.Parse (parsingData[j+12]);
						targetPosition.z = float.Parse(parsingData[j+4]) + float.Parse (parsingData[j+13]) + 60f;
						
						obsText = string.Format("{0}|{1}", obsText, targetPosition.ToString("G9"));
						obsText = string.Format("{0}|{1}", obsText, parsingData[j+14]);
						obsText = string.Format("{0}|{1}", obsText, parsingData[j+15]);
					}
				}
				
				// A line with no filled blocks writes no file.
				if(!string.IsNullOrEmpty(obsText)){
					string path = string.Empty;
					// Column 1 counts frames from 1, while file names count from 0: level 4, frame
					// 3 is saved as Frame/4_2.bytes.
					getFilePath(string.Format("Frame/{0}_{1}.bytes", parsingData[0], int.Parse(parsingData[1]) - 1), out path);
					FileStream fs = new FileStream(path, FileMode.Create);
					BinaryWriter bw = new BinaryWriter(fs);
					
					char[] buff = obsText.ToCharArray();
					int buffLength = obsText.Length;
					
					bw.Write(buffLength);
					bw.Write(buff);
					bw.Close(); fs.Close();
				}
			}
		}
	}
	
	//참고용
	private string getObstacleData(int index, int position, int targetPosition){
		// Maps index through a fixed table to a slot in _obstacleList, sending unlisted values to
		// slot 0, then builds one eight-field frame record from that prefab's settings and a
		// position from the table.
		int convertedIndex;
		switch (index){
		case 1: convertedIndex = 6;
			break;
		case 2: convertedIndex = 7;
			break;
		case 3: convertedIndex = 10;
			break;
		case 4: convertedIndex = 2;
			break;
		case 5: convertedIndex = 3;
			break;
		case 6: case 8: convertedIndex = 0;
			break;
		case 7: case 9: convertedIndex = 1;
			break;
		case 10: convertedIndex = 5;
			break;
		case 11: convertedIndex = 4;
			break;
		case 12: convertedIndex = 18;
			break;
		case 13: convertedIndex = 19;
			break;
		case 14: convertedIndex = 20;
			break;
		case 15: convertedIndex = 15;
			break;
		case 16: convertedIndex = 16;
			break;
		case 17: convertedIndex = 17;
			break;
		case 18: convertedIndex = 8;
			break;
		case 19: convertedIndex = 12;
			break;
		case 20: convertedIndex = 11;
			break;
		case 21: convertedIndex = 13;
			break;
		case 22: convertedIndex = 14;
			break;
		case 23: convertedIndex = 9;
			break;
		default: convertedIndex = 0;
			break;
		}

		Obstacle ob = _obstacleList[convertedIndex].GetComponent<Obstacle>();
		
		string parsingString = string.Format("{0}", ob._type.ToString());
		parsingString = string.Format("{0}|{1}", parsingString, ob._action.ToString());
		parsingString = string.Format("{0}|{1}", parsingString, getObstaclePosition(index, position).ToString ());
		parsingString = string.Format("{0}|{1}", parsingString, ob.transform.localEulerAngles.ToString());
		parsingString = string.Format("{0}|{1}", parsingString, ob.transform.localScale.ToString());
		// The target is the prefab's target plus the table position plus 60 on z, the same sum
		// convertFrame makes.
		parsingString = string.Format("{0}|{1}", parsingString, (ob.getTargetPosition() + getObstaclePosition(index, position) + new Vector3(0, 0, 60)).ToString());
		parsingString = string.Format("{0}|{1}", parsingString, ob.getExtraValue().ToString());
		parsingString = string.Format("{0}|{1}", parsingString, ob.getStopTime().ToString());
		
		return parsingString;
	}
	
	private Vector3 getObstaclePosition(int type, int posIndex){
		Vector3 position = Vector3.zero;
		// Takes row type + 2 of the position asset and reads the column pair starting at
		// posIndex*2 as x and z; y stays 0, and a cell that does not parse gives 0. For example,
		// posIndex 3 reads columns 6 and 7.
		TextAsset PositionData = Resources.Load<TextAsset>("position");
		string[] positionString = PositionData.text.Split(new char[] { '\n' });
		
		string[] parsingData = positionString[type+2].Split(new char[] {','});
		
		float x = 0;
		float z = 0;
		
		if(!float.TryParse(parsingData[posIndex*2], out x)) x = 0;
		if(!float.TryParse(parsingData[posIndex*2+1], out z)) z = 0;
		
		position.x = x;
		position.z = z;
		
		return position;
	}
}
