using UnityEngine;
using System.Collections;
using System.IO;

public class JSONLoader : MonoBehaviour {
	public string strJSONUrl;
	
	#region Methods
	
	#region Unity Method
	void Start(){
		Push_Start();
	}
	#endregion

	#region my Method
	void Push_Start(){
		StartCoroutine( JSON_Download());
	}
	
	#endregion

	/// <summary>
	/// Downloads once per start and overwrites the cached file; an empty or failed response leaves any
	/// previous file in place.
	/// </summary>
	IEnumerator JSON_Download(){
		WWW www = new WWW("http://cdn.example/Firebase_Topic_Push/firebase_topic_push.json");
        
		yield return www;
		
		if(www.size == 0 || !string.IsNullOrEmpty(www.error))
		{
			StopCoroutine("JSON_Download");
		}
		else
		{
			byte[] data = www.bytes;
            File.WriteAllBytes(Application.temporaryCachePath+"/topic_push.json", data);
		}

		www.Dispose();
	}
	#endregion
}
