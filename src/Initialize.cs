/*
 * Keeps the screen awake, loads player data, then switches to the main scene after a three-second
 * wait.
 */
using UnityEngine;
using System.Collections;

public class Initialize : MonoBehaviour {
    
    void Start () {
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
        
        // 플레이어 데이터 로드 i6
        PlayerInfo.Instance.load();
		
		StartCoroutine (changeScene ());
	}

	IEnumerator changeScene () {
        yield return new WaitForSeconds(3);
        UIManager.Instance.changeScene("MainScene");
	}
}
