using UnityEngine;
using DeltaDNA;

public class CollectInfo : MonoBehaviour 
{
	public static string Platform {get { return ClientInfo.Platform; } } // e.g. IOS and Android.
	/// <summary>
	/// Falls back to "BW" when the client reports no country code.
	/// </summary>
	public static string CountryCode {get {string r = ClientInfo.CountryCode; return r != null ?r:"BW";} }
	public static string OperatingSystemVersion {get { return ClientInfo.OperatingSystemVersion; } } // e.g. 7.0 and 5.0.2.
	public static string DeviceType {get { return ClientInfo.DeviceType; } } // e.g. iPhone and Samsung Galaxy.
}
