using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// Localized strings from Resources/Localization.xml, in GameManager's myLanguage.
/// </summary>
public class XmlLocalization
{
	private static Dictionary<string, Dictionary<int, string>> _cache = new Dictionary<string, Dictionary<int, string>>();

	/// <summary>
	/// The string with that id; an id missing in the language gives the id as text.
	/// </summary>
	public static string GetValue( int id )
	{
		string language = GameManager.Instance.myLanguage;
		Dictionary<int, string> table;

		if( !_cache.TryGetValue( language, out table ) )
		{
			table = load( language );
			_cache[ language ] = table;
		}

		string value;

		if( table.TryGetValue( id, out value ) )
		{
			return value;
		}

		return id.ToString();
	}

	private static Dictionary<int, string> load( string language )
	{
		Dictionary<int, string> table = new Dictionary<int, string>();
		TextAsset asset = Resources.Load<TextAsset>( "Localization" );
		XDocument doc = XDocument.Parse( asset.text );

		foreach( XElement lang in doc.Root.Elements( "language" ) )
		{
			if( (string)lang.Attribute( "code" ) != language )
			{
				continue;
			}

			foreach( XElement str in lang.Elements( "string" ) )
			{
				table[ (int)str.Attribute( "id" ) ] = str.Value;
			}
		}

		return table;
	}
}
