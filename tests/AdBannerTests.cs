using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using VALSARIA;
using Xunit;

/// <summary>
/// The startup scene's ad banner (AdTagManager2) against a local ad server.
/// </summary>
public class AdBannerTests
{
	/// <summary>
	/// The test's own peer: answers every request with one canned tag and counts the requests.
	/// </summary>
	sealed class CannedAdServer : IDisposable
	{
		readonly HttpListener m_pListener = new HttpListener();
		int m_iRequests;
		public readonly string Url;
		public int Requests { get { return Volatile.Read(ref m_iRequests); } }

		public CannedAdServer(string strTag)
		{
			TcpListener pProbe = new TcpListener(IPAddress.Loopback, 0);
			pProbe.Start();
			Url = "http://127.0.0.1:" + ((IPEndPoint)pProbe.LocalEndpoint).Port;
			pProbe.Stop();
			m_pListener.Prefixes.Add(Url + "/");
			m_pListener.Start();
			byte[] aBody = Encoding.UTF8.GetBytes(strTag);
			new Thread(() =>
			{
				try
				{
					while (true)
					{
						HttpListenerResponse pResponse = m_pListener.GetContext().Response;
						Interlocked.Increment(ref m_iRequests);
						pResponse.OutputStream.Write(aBody, 0, aBody.Length);
						pResponse.Close();
					}
				}
				catch (Exception)
				{
				}
			}) { IsBackground = true }.Start();
		}

		public void Dispose()
		{
			m_pListener.Close();
		}
	}

	static string Img(string strSrc)
	{
		return "document.write(\"<\"+\"img src=\\\"" + strSrc + "\\\" width=\\\"468\\\" height=\\\"60\\\" />\");\n";
	}

	/// <summary>
	/// Starts the game with the banner asking strServer, and lets its downloads finish.
	/// </summary>
	static AdTagManager2 StartBanner(string strServer)
	{
		GameDriver.Start();
		Environment.SetEnvironmentVariable("AD_SERVER", strServer);
		GameDriver.Restart();
		GameDriver.Do("wait 0.2");
		return GameDriver.Find("AdBanner/Banner").GetComponent<AdTagManager2>();
	}

	/// <summary>
	/// The banner's material gets the zone's JPEG, then both trackers are hit once. With polling on,
	/// the next image takes the place of the last one, which is freed.
	/// </summary>
	[Fact]
	public void BannerShowsTheJpegAndHitsBothTrackers()
	{
		AdServerStandIn pServer = new AdServerStandIn();
		pServer.Start(0);
		try
		{
			AdTagManager2 pAds = StartBanner(pServer.Url);
			Texture pTexture = pAds.renderer.material.mainTexture;
			Assert.False(pAds.ErrorWasThrown, pAds.ErrorMessage);
			Assert.IsType<Texture2D>(pTexture);
			Assert.Equal(new[] { 468, 60 }, new[] { pTexture.width, pTexture.height });
			Assert.Equal("1", pServer.LastZoneId);
			Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { pServer.TagRequests, pServer.ImageRequests, pServer.ImpressionHits, pServer.UserTrackerHits });

			pAds.EnablePolling = true;
			GameDriver.Do("wait 0.2");
			Assert.Equal(2, pServer.ImageRequests);
			Assert.IsType<Texture2D>(pAds.renderer.material.mainTexture);
			Assert.True(pTexture == null);
		}
		finally
		{
			pServer.Stop();
		}
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// A tag without an impression tracker is discarded; a banner that is not .jpg is refused: no
	/// image download, no tracker hit, the material keeps no texture.
	/// </summary>
	[Theory]
	[InlineData("/ads/www/images/b.jpg", "/ads/www/delivery/ut.php?zoneid=1", "ExtractImageUrl: http token not found.")]
	[InlineData("/ads/www/images/b.gif", "/ads/www/delivery/lg.php?bannerid=1&amp;zoneid=1", "ExtractImageUrl: jpg token not found.")]
	public void BannerRefusesTag(string strBanner, string strTracker, string strMessage)
	{
		using (CannedAdServer pServer = new CannedAdServer(Img("http://127.0.0.1:1" + strBanner) + Img("http://127.0.0.1:1" + strTracker)))
		{
			AdTagManager2 pAds = StartBanner(pServer.Url);
			Assert.Equal(strMessage, pAds.ErrorMessage);
			Assert.Null(pAds.renderer.material.mainTexture);
			Assert.Equal(1, pServer.Requests);
		}
		Assert.Empty(GameDriver.Errors());
	}
}
