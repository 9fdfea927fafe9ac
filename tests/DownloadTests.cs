/*
 * Runs a small HTTP server on loopback for the whole test run and makes it the default proxy, so
 * the game's downloads are answered from the shared path-to-bytes table, or with 404 when a path
 * has no entry. Each test fills that table, starts the game with Play.Start, drives it with
 * Play.Do and then checks the files under Play.Dir or the text Play.Do returns.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Xunit;

public class DownloadTests
{
	const string TopicPath = "/Firebase_Topic_Push/firebase_topic_push.json";
	/// <summary>
	/// Shared by every test and read from the server thread, so an entry stays until a test removes
	/// it.
	/// </summary>
	static readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
	static string server;

	// A web server on loopback, set as the proxy before any download, so the code's fixed address
	// reaches this machine as http_proxy would point it.
	[ModuleInitializer]
	internal static void Serve()
	{
		// Port 0 lets the system pick a free port, which is read back into server below.
		TcpListener listener = new TcpListener( IPAddress.Loopback, 0 );
		listener.Start();
		server = "http://127.0.0.1:" + ( (IPEndPoint)listener.LocalEndpoint ).Port;
		HttpClient.DefaultProxy = new WebProxy( server );
		new Thread( () =>
		{
			while( true )
			{
				using TcpClient client = listener.AcceptTcpClient();
				NetworkStream stream = client.GetStream();
				StreamReader reader = new StreamReader( stream );
				string path = new System.Uri( new System.Uri( server ), reader.ReadLine().Split( ' ' )[1] ).AbsolutePath;
				while( reader.ReadLine() is string line && line.Length > 0 )
				{
				}
				files.TryGetValue( path, out byte[] body );
				// Content-Length and Connection: close mark where the answer ends; a path with no
				// entry gets 404 with an empty body.
				stream.Write( Encoding.ASCII.GetBytes( ( body == null ? "HTTP/1.1 404 Not Found" : "HTTP/1.1 200 OK" ) + "\r\nContent-Length: " + ( body?.Length ?? 0 ) + "\r\nConnection: close\r\n\r\n" ) );
				stream.Write( body ?? new byte[ 0 ] );
			}
		} ) { IsBackground = true }.Start();
	}

	[Fact]
	public void TheTopicFileIsCachedAtStartAndAnEmptyAnswerKeepsIt()
	{
		files[ TopicPath ] = Encoding.UTF8.GetBytes( "{\"topic\":1}" );
		Play.Start( GameManager.GameModeType.STAGE );
		Play.Do( "wait 0.2" );
		files.Remove( TopicPath );
		string cached = Play.Dir + "/cache/topic_push.json";
		Assert.Equal( "{\"topic\":1}", File.ReadAllText( cached ) );
		// The second start reuses the first run's folder while the path now answers 404, so the
		// cached copy must still hold the first content.
		Play.Start( GameManager.GameModeType.STAGE, dir: Play.Dir );
		Play.Do( "wait 0.2" );
		Assert.Equal( "{\"topic\":1}", File.ReadAllText( cached ) );
	}

	[Fact]
	public void AnImageIsSavedUnderItsOwnName()
	{
		files[ "/img/ball.png" ] = new byte[] { 1, 2, 3 };
		Play.Start( GameManager.GameModeType.STAGE );
		// The second URL has no entry and gets 404, so no file may appear for it.
		Play.Do( "call ImageLoader.Start_ImageLoad " + server + "/img/ball.png", "call ImageLoader.Start_ImageLoad " + server + "/img/none.png", "wait 0.2" );
		Assert.Equal( new byte[] { 1, 2, 3 }, File.ReadAllBytes( Play.Dir + "/persistent/ball.png" ) );
		Assert.False( File.Exists( Play.Dir + "/persistent/none.png" ) );
	}

	[Fact]
	public void JsonIsReadThenWrittenBack()
	{
		Play.Start( GameManager.GameModeType.STAGE );
		Assert.Equal( "=> {name: kim, list: [1, 2]}\n", Play.Do( "call JSONParser.Read {\"name\": \"kim\", \"list\": [1, 2]}" ) );
		Assert.Equal( "=> {\"name\":\"kim\",\"list\":[1,2]}\n", Play.Do( "call JSONParser.Write $" ) );
	}
}
