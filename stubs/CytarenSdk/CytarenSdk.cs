// Stand-in for the ad SDK: it shows no ad and only records the request.
public class CytarenSdk
{
	private static CytarenSdk _instance;
	public static CytarenSdk Instance
	{
		get
		{
			if( _instance == null )
			{
				_instance = new CytarenSdk();
			}

			return _instance;
		}
	}

	public int interstitialRequests
	{
		get;
		private set;
	}

	public void ShowInterstitial()
	{
		interstitialRequests++;
	}
}
