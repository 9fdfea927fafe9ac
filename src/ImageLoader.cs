using UnityEngine;
using System.Collections;
using System;
using System.IO;

/// <summary>
/// Downloads an image from a URL and saves it under the persistent data path, named after the last
/// segment of the URL.
/// </summary>
public class ImageLoader : MonoBehaviour
{
	public void Start_ImageLoad( string strUrl )
	{
		StartCoroutine( LoadImage( strUrl ) );
	}
	
	IEnumerator LoadImage( string url )
	{
		WWW www = new WWW( url );
		yield return www;
		
		if( www.size == 0 || !string.IsNullOrEmpty( www.error ) )
		{
			StopCoroutine( "LoadImage" );
		}
		else
		{
			byte[] imgData = www.bytes;
			
			// The substring keeps the leading '/', so ".../img/a.png" becomes persistentDataPath +
			// "/a.png"; an empty or failed download writes no file.
			File.WriteAllBytes( Application.persistentDataPath + url.Substring(url.LastIndexOf( '/' )), imgData );
		}
		
		www.Dispose();
		www = null;
		
		yield return null;
	}
}
