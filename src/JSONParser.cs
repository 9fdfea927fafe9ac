using UnityEngine;

using System.Security.Cryptography;
using LitJson;

/// <summary>
/// JSON Parser Class.
/// Read/Write JSON data
/// </summary>
public class JSONParser{

    /// <summary>
    /// JSON Data -> String
    /// </summary>
	public static string Write(JsonData data){
        return data.ToJson();
    }

	/// <summary>
	/// String -> JSON Data
	/// </summary>
	public static JsonData Read(string strJson){
		// Returns an untyped LitJson JsonData tree, not a mapped object.
		return JsonMapper.ToObject(strJson);
	}
}
