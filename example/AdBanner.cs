using System;
using UnityEngine;
using VALSARIA;

/// <summary>
/// The ad banner of the startup scene: a root kept across loads with a quad whose material shows the
/// ad zone's image. The ad server's address comes from the environment variable AD_SERVER.
/// </summary>
public static class AdBanner
{
	public const string DEFAULT_SERVER = "http://127.0.0.1:8089";
	public const int ZONE_ID = 1;

	public static void Build()
	{
		string strServer = Environment.GetEnvironmentVariable("AD_SERVER");
		if(string.IsNullOrEmpty(strServer))
			strServer = DEFAULT_SERVER;

		GameObject pRoot = new GameObject("AdBanner");
		pRoot.AddComponent<AdvRootBehaviour2>();

		GameObject pBanner = new GameObject("Banner");
		pBanner.transform.parent = pRoot.transform;
		pBanner.AddComponent<MeshRenderer>().sharedMaterial = new Material("Unlit/Texture");

		AdTagManager2 pAds = pBanner.AddComponent<AdTagManager2>();
		pAds.ZoneId = ZONE_ID;
		pAds.Location = strServer.TrimEnd('/') + "/";
		pAds.BaseUrl = pAds.Location + "ads/www/delivery/ajs.php";
	}
}
