// Stands in for the outside ad server the banner (AdTagManager2) talks to: it answers the zone's tag
// request with escaped img tags, serves a blank JPEG banner and counts the tracker hits.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class AdServerStandIn
{
	const int BANNER_WIDTH = 468;
	const int BANNER_HEIGHT = 60;
	const string IMG_TAG = @"<""+""img src=\""{0}\"" width=\""{1}\"" height=\""{2}\"" alt=\""\"" border=\""0\"" />";

	private HttpListener m_pListener;
	private Thread m_pThread;
	private int m_iTagRequests, m_iImageRequests, m_iImpressionHits, m_iUserTrackerHits;

	public int Port { get; private set; }
	public string Url { get { return "http://127.0.0.1:" + Port; } }
	public int TagRequests { get { return Volatile.Read(ref m_iTagRequests); } }
	public int ImageRequests { get { return Volatile.Read(ref m_iImageRequests); } }
	public int ImpressionHits { get { return Volatile.Read(ref m_iImpressionHits); } }
	public int UserTrackerHits { get { return Volatile.Read(ref m_iUserTrackerHits); } }
	/// <summary>The zoneid of the last tag request, or null before any.</summary>
	public string LastZoneId { get; private set; }
	/// <summary>Told each request and tracker hit, when set.</summary>
	public Action<string> Log;

	/// <summary>Listens on 127.0.0.1:port; port 0 takes a free one (see Port).</summary>
	public void Start(int iPort)
	{
		if(iPort == 0)
		{
			TcpListener pProbe = new TcpListener(IPAddress.Loopback, 0);
			pProbe.Start();
			iPort = ((IPEndPoint)pProbe.LocalEndpoint).Port;
			pProbe.Stop();
		}
		Port = iPort;
		m_pListener = new HttpListener();
		m_pListener.Prefixes.Add(Url + "/");
		m_pListener.Start();
		m_pThread = new Thread(Serve) { IsBackground = true, Name = "AdServerStandIn" };
		m_pThread.Start();
	}

	public void Stop()
	{
		m_pListener.Close();
		m_pThread.Join();
	}

	private void Serve()
	{
		while(true)
		{
			HttpListenerContext pContext;
			try
			{
				pContext = m_pListener.GetContext();
			}
			catch(Exception)
			{
				return;
			}
			Answer(pContext.Request, pContext.Response);
		}
	}

	private void Answer(HttpListenerRequest pRequest, HttpListenerResponse pResponse)
	{
		string strPath = pRequest.Url.AbsolutePath;
		string strZone = pRequest.QueryString["zoneid"];
		string strBase = "http://" + pRequest.Url.Authority;
		Say("GET " + pRequest.RawUrl);

		byte[] aBody;
		if(strPath == "/ads/www/delivery/ajs.php")
		{
			Interlocked.Increment(ref m_iTagRequests);
			LastZoneId = strZone;
			aBody = Encoding.UTF8.GetBytes(TagScript(strBase, strZone, pRequest.QueryString["cb"]));
			pResponse.ContentType = "text/javascript; charset=UTF-8";
		}
		else if(strPath.StartsWith("/ads/www/images/") && strPath.EndsWith(".jpg"))
		{
			Interlocked.Increment(ref m_iImageRequests);
			aBody = Jpeg(BANNER_WIDTH, BANNER_HEIGHT);
			pResponse.ContentType = "image/jpeg";
		}
		else if(strPath == "/ads/www/delivery/lg.php" || strPath == "/ads/www/delivery/ut.php")
		{
			bool bImpression = strPath.EndsWith("lg.php");
			int iHits = bImpression ? Interlocked.Increment(ref m_iImpressionHits) : Interlocked.Increment(ref m_iUserTrackerHits);
			Say((bImpression ? "impression" : "user tracker") + " hit " + iHits + " (zone " + strZone + ")");
			aBody = Encoding.ASCII.GetBytes("GIF89a");
			pResponse.ContentType = "image/gif";
		}
		else
		{
			aBody = new byte[0];
			pResponse.StatusCode = 404;
		}

		pResponse.ContentLength64 = aBody.Length;
		pResponse.OutputStream.Write(aBody, 0, aBody.Length);
		pResponse.Close();
	}

	/// <summary>
	/// The script a page would run to write the banner: the banner image, the impression tracker
	/// and a user tracker, as escaped img tags.
	/// </summary>
	private static string TagScript(string strBase, string strZone, string strCb)
	{
		string strBanner = string.Format(IMG_TAG, strBase + "/ads/www/images/banner_zone" + strZone + ".jpg", BANNER_WIDTH, BANNER_HEIGHT);
		string strImpression = string.Format(IMG_TAG, strBase + "/ads/www/delivery/lg.php?bannerid=1&amp;zoneid=" + strZone + "&amp;cb=" + strCb, 0, 0);
		string strUser = string.Format(IMG_TAG, strBase + "/ads/www/delivery/ut.php?zoneid=" + strZone, 0, 0);
		return "var adOutput = '';\n"
			+ "adOutput += \"" + strBanner + "\";\n"
			+ "adOutput += \"<\"+\"div style=\\\"visibility: hidden;\\\">" + strImpression + "<\"+\"/div>\\n\";\n"
			+ "adOutput += \"" + strUser + "\\n\";\n"
			+ "document.write(adOutput);\n";
	}

	/// <summary>
	/// A blank grey baseline JPEG: one grey component, every block DC 0 and end of block, each
	/// coded by a one-bit Huffman code.
	/// </summary>
	static byte[] Jpeg(int iWidth, int iHeight)
	{
		List<byte> aBytes = new List<byte> { 0xFF, 0xD8 };
		aBytes.AddRange(new byte[] { 0xFF, 0xE0, 0, 16, (byte)'J', (byte)'F', (byte)'I', (byte)'F', 0, 1, 1, 0, 0, 1, 0, 1, 0, 0 });
		aBytes.AddRange(new byte[] { 0xFF, 0xDB, 0, 67, 0 });
		for(int i = 0; i < 64; i++)
			aBytes.Add(1);
		aBytes.AddRange(new byte[] { 0xFF, 0xC0, 0, 11, 8, (byte)(iHeight >> 8), (byte)iHeight, (byte)(iWidth >> 8), (byte)iWidth, 1, 1, 0x11, 0 });
		aBytes.AddRange(new byte[] { 0xFF, 0xC4, 0, 38 });
		foreach(byte iClass in new byte[] { 0x00, 0x10 })
		{
			aBytes.Add(iClass);
			aBytes.Add(1);
			aBytes.AddRange(new byte[15]);
			aBytes.Add(0);
		}
		aBytes.AddRange(new byte[] { 0xFF, 0xDA, 0, 8, 1, 1, 0x00, 0, 63, 0 });
		int iBits = 2 * ((iWidth + 7) / 8) * ((iHeight + 7) / 8);
		byte[] aData = new byte[(iBits + 7) / 8];
		if(iBits % 8 != 0)
			aData[aData.Length - 1] = (byte)(0xFF >> (iBits % 8));
		aBytes.AddRange(aData);
		aBytes.AddRange(new byte[] { 0xFF, 0xD9 });
		return aBytes.ToArray();
	}

	private void Say(string strMessage)
	{
		Action<string> pLog = Log;
		if(pLog != null)
			pLog("[ad server] " + strMessage);
	}
}
