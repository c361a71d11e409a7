/*
 * Fetches an ad tag script over HTTP, pulls image-like tags out of its text, loads the chosen JPEG
 * into a new texture on a material, and requests the tracking URLs found beside it. Start picks
 * the material, either from its own renderer or from the nearest ancestor's. It then fetches once,
 * or leaves fetching to Update's countdown. GetAdImage drives the chain: ExtractImageUrl sorts the
 * parsed tags into the image, the impression tracker and a user tracker, and LoadImage swaps
 * textures and then fires both trackers through InvokeUrl. Each stage reports through
 * DownloadProgress, ErrorWasThrown and ErrorMessage, which every GetAdImage run resets.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using System;
using System.Collections.Generic;

namespace VALSARIA
{
    public class AdTagManager2 : MonoBehaviour
    {

        #region VALSARIA Properties
        /// <summary>
        /// Holds the progress of whichever request is currently being waited on; coroutines running
        /// at the same time overwrite each other's value.
        /// </summary>
        public float DownloadProgress { get; set; }
        public bool ErrorWasThrown { get; set; }
        public string ErrorMessage { get; set; }
        #endregion // VALSARIA Properties
        /// <summary>
        /// One parsed tag; width and height stay 0 when their text does not parse.
        /// </summary>
        internal class ImgTag
        {
            public bool isVideo;
            public string src;
            public int width;
            public int height;
        }

        public string BaseUrl = "http://ads.example/ads/www/delivery/ajs.php";
        public int ZoneId;

        public float FirstPoll;

        public bool UseBaseUrlAsImageUrl = true;
        public string Location = "http://www.ads.example/";
        public float PollTime = 120.0f;

        public bool EnablePolling;
        private float _pollInterval;
        private float _pollCountdown;
        private Texture2D _adTexture;

        public Material AdMaterial;
        public bool EnableMipMaps;
        public FilterMode filterMode = FilterMode.Trilinear;

        public int anisoLevel = 1;
        public float mipMapBias = -0.5f;

        public bool EnableLogging;
        public TextureWrapMode wrapMode;

        void Start()
        {
            // The first fetch waits FirstPoll seconds, later ones PollTime.
            _pollInterval = PollTime;
            _pollCountdown = FirstPoll;

            // Tries this object's renderer first, then the closest ancestor with a renderer. If
            // none is found, AdMaterial stays null and LoadImage never downloads.
            if (AdMaterial == null)
            {
                if (renderer != null)
                {
                    AdMaterial = renderer.material;
                }
                else
                {
                    Transform t = gameObject.transform.parent;

                    while (t != null)
                    {
                        if (t.renderer != null)
                        {
                            AdMaterial = t.renderer.material;
                            break;
                        }

                        t = t.parent;
                    }
                }
            }

            // Without polling, the ad is fetched once, immediately.
            if (!EnablePolling)
                StartCoroutine(GetAdImage());
        }

        void Update()
        {
            if (EnablePolling)
            {
                // Counts down frame time. On reaching zero, the next fetch is scheduled PollTime
                // later, whether or not the previous fetch has finished.
                _pollCountdown -= Time.deltaTime;
                if (_pollCountdown <= 0)
                {
                    _pollCountdown = _pollInterval;
                    StartCoroutine(GetAdImage());
                }
            }
        }

        public IEnumerator GetAdImage()
        {
            this.ErrorWasThrown = false;
            this.ErrorMessage = string.Empty;

            // NextDouble is below 1, so the cache-busting number falls in 0..int.MaxValue-1 and
            // changes the URL on each request.
            int randNr = (int)(new System.Random().NextDouble() * int.MaxValue);

            string sTagUrl = string.Format("{0}?zoneid={1}&cb={2}&charset=windows-1252&loc={3}", BaseUrl, ZoneId, randNr, Location);

            using (WWW www = new WWW(sTagUrl))
            {
                // Yields one frame at a time while copying the progress.
                while (!www.isDone)
                {
                    this.DownloadProgress = www.progress;
                    yield return null;
                }

                if (www.error != null)
                {
                    this.ErrorWasThrown = true;
                    this.ErrorMessage = string.Format("GetAdImage: Error getting image for zone {0}.", ZoneId);
                    this.ErrorMessage += www.error;
                    yield break;
                }

                if (!string.IsNullOrEmpty(www.text))
                {
                    this.Debug(Encoding.UTF8.GetString(www.bytes));

                    string trackingUrl;
                    string userTrackerUrl;
                    ImgTag imageTag = this.ExtractImageUrl(www.text, out trackingUrl, out userTrackerUrl);
                    // Video tags and failed parses end the run here. Waiting on LoadImage keeps
                    // this coroutine alive until the texture is applied.
                    if (imageTag!=null && !imageTag.isVideo)
                        yield return StartCoroutine(this.LoadImage(imageTag, trackingUrl, userTrackerUrl));
                }
            }
        }

        private IEnumerator LoadImage(ImgTag imageTag, string trackingUrl, string userTrackerUrl)
        {
            // Only sources ending in .jpg, in any letter case, are loaded.
            if (!imageTag.src.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase))
            {
                this.ErrorWasThrown = true;
                this.ErrorMessage = "ExtractImageUrl: jpg token not found.";
                yield break;
            }

            if (!string.IsNullOrEmpty(imageTag.src) && AdMaterial != null)
            {
                using (WWW www = new WWW(imageTag.src))
                {
                    while (!www.isDone)
                    {
                        this.DownloadProgress = www.progress;
                        yield return null;
                    }

                    if (www.error != null)
                    {
                        this.ErrorWasThrown = true;
                        this.ErrorMessage = string.Format("GetAdImage: Error getting Image for {0}\n", imageTag.src);
                        this.ErrorMessage += www.error;
                        yield break;
                    }

                    // The texture is created at the parsed width and height; Texture2D.LoadImage
                    // then resizes it to the decoded image's own size.
                    Texture2D newTex = new Texture2D(imageTag.width, imageTag.height, TextureFormat.ARGB32, EnableMipMaps);
                    newTex.wrapMode = wrapMode;
                    newTex.filterMode = filterMode;
                    newTex.anisoLevel = anisoLevel;
                    newTex.mipMapBias = mipMapBias;

                    newTex.LoadImage(www.bytes);
                    // Apply uploads the pixels and rebuilds the mipmaps when EnableMipMaps is set.
                    newTex.Apply(EnableMipMaps);

                    // user tracker fired
                    if (!string.IsNullOrEmpty(userTrackerUrl))
                    {
                        // Tracker requests run as separate coroutines and are not awaited.
                        StartCoroutine(InvokeUrl(userTrackerUrl));
                    }

                    if (AdMaterial != null)
                    {
                        // The ad texture loaded before is freed; the material's own one is not.
                        if (_adTexture != null)
                            Destroy(_adTexture);
                        _adTexture = newTex;
                        AdMaterial.mainTexture = newTex;
                    }

                    // first impression fired
                    if (!string.IsNullOrEmpty(trackingUrl))
                    {
                        StartCoroutine(InvokeUrl(trackingUrl));
                    }
                }
            }
        }

        /// <summary>
        /// Requests a URL only for its side effect and logs the response text; a failure sets the
        /// shared error fields.
        /// </summary>
        private IEnumerator InvokeUrl(string url)
        {
            this.Debug(url);

            using (WWW www = new WWW(url))
            {
                while (!www.isDone)
                {
                    this.DownloadProgress = www.progress;
                    yield return null;
                }

                if (www.error != null)
                {
                    this.ErrorWasThrown = true;
                    this.ErrorMessage = string.Format("GetAdImage: Error tracking impression for zone {0}.\n", ZoneId);
                    this.ErrorMessage += www.error;
                    yield break;
                }

                this.Debug(www.text);
            }
        }

        /// <summary>
        /// Returns the image or video tag to show, or null. trackingUrl and userTrackerUrl come
        /// back empty when parsing throws.
        /// </summary>
        private ImgTag ExtractImageUrl(string str, out string trackingUrl, out string userTrackerUrl)
        {
            ImgTag tag = null;
            trackingUrl = string.Empty;
            userTrackerUrl = string.Empty;

            var tags = new List<ImgTag>();
            try
            {
                int end;
                int pos = 0;
                int posVideo = 0;

                // Each round finds the earliest tag opening, written in the quoted-concatenation
                // form the script text uses.
                while (true)
                {
                    // get start of the next tag (image/flash/video)
                    posVideo = str.IndexOf(@"<""+""video ", pos, StringComparison.OrdinalIgnoreCase);
                    pos = str.IndexOf(@"<""+""img ", pos, StringComparison.OrdinalIgnoreCase);

                    ImgTag t;
                    // Whichever marker comes first is taken, and pos lands on the space after the
                    // tag name.
                    if (posVideo < 0)
                    {
                        if (pos < 0)
                            break;
                        else
                        {
                            pos += 7;
                            t = new ImgTag();
                        }
                    }
                    else
                    {
                        if ((pos < 0) || (posVideo < pos))
                        {
                            pos = posVideo + 9;
                            t = new ImgTag() { isVideo = true };
                        }
                        else
                        {
                            pos += 7;
                            t = new ImgTag();
                        }
                    }

                    // Each attribute search restarts from the tag opening, so the attributes may
                    // appear in any order.
                    int saved = pos;

                    // find src attribute
                    pos = str.IndexOf(@" src=\", saved, StringComparison.OrdinalIgnoreCase);
                    if (pos < 0)
                        break;
                    // The character after the escaped backslash is the quote, and the value ends
                    // at the next backslash followed by that same quote. Example: <"+"img
                    // src=\"a.jpg\" width=\"300\" height=\"250\" yields src a.jpg, width 300 and
                    // height 250.
                    string sep = "\\" + str[pos + 6];
                    pos += 7;
                    end = str.IndexOf(sep, pos);
                    // &amp; entities are turned back into &.
                    t.src = str.Substring(pos, end - pos).Replace("&amp;", "&");

                    // find width attribute
                    pos = str.IndexOf(@" width=\", saved, StringComparison.OrdinalIgnoreCase);
                    if (pos < 0)
                        break;
                    sep = "\\" + str[pos + 8];
                    pos += 9;
                    end = str.IndexOf(sep, pos);
                    // A value that is not a number leaves width at 0.
                    int.TryParse(str.Substring(pos, end - pos), out t.width);

                    // find height attribute
                    pos = str.IndexOf(@" height=\", saved, StringComparison.OrdinalIgnoreCase);
                    if (pos < 0)
                        break;
                    sep = "\\" + str[pos + 9];
                    pos += 10;
                    end = str.IndexOf(sep, pos);
                    int.TryParse(str.Substring(pos, end - pos), out t.height);

                    tags.Add(t);
                    // Skips the closing backslash and quote, so the next search starts after this
                    // tag's height value.
                    pos = end + 2;
                }

                // Video tags and sources containing /www/images/ are the ad. Sources containing
                // /www/delivery/lg.php? are the impression tracker, and any other source is the
                // user tracker. In each group the last match wins.
                for (int i = 0; i < tags.Count; i++)
                {
                    var t = tags[i];
                    if (t.isVideo || t.src.IndexOf("/www/images/")>=0)
                        tag = t;
                    else if (t.src.IndexOf(@"/www/delivery/lg.php?")>=0)
                        trackingUrl = t.src;
                    else
                        userTrackerUrl = t.src;
                }

                if (string.IsNullOrEmpty(trackingUrl))
                {
                    // Without an impression tracker nothing is shown; only ErrorMessage is set
                    // here.
                    this.ErrorMessage = "ExtractImageUrl: http token not found.";
                    return null;
                }
            }
            catch (Exception ex)
            {
                // A missing closing quote makes IndexOf return -1 and Substring throw, which lands
                // here. Every output is cleared, so the caller sees null.
                tag = null;
                trackingUrl = string.Empty;
                userTrackerUrl = string.Empty;
                this.ErrorWasThrown = true;
                this.ErrorMessage = ex.Message;
                if (ex.InnerException != null)
                    this.ErrorMessage += "\n" + ex.InnerException.Message;
            }

            return tag;
        }
        /// <summary>
        /// Its name hides UnityEngine.Debug inside this class, so the log call is written fully
        /// qualified. It logs only when EnableLogging is set.
        /// </summary>
        private void Debug(object message)
        {
            if (EnableLogging)
            {
                UnityEngine.Debug.Log(message);
            }
        }
    }
}
