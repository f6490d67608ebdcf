/*
 * Talks to the cross-promo server and caches what it last said. The constructor fixes the base URL
 * and the form fields that every call shares. Each public call adds its own fields and hands them
 * to Send, which posts them, parses the reply's root with Load and, for Start and Check, gives it
 * to Read to replace the cached offers, rewards and my-reward. The cache fields are written on
 * pool threads and read through the properties from any thread; when calls overlap, the last Read
 * to finish wins.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using DalriVex.Center.Client.Response;

namespace DalriVex.Center.Client
{
    /// <summary>
    /// Client of the SGCenter cross-promo server. Each call posts a form (appKey, userId, platform,
    /// test and the call's own fields) to the server URL + the call's name and reads the XML answer
    /// on a pool thread, so callbacks come off the main thread. Their error is 0 on success, the
    /// HTTP status when the server refused (message: the text of its &lt;Error&gt; answer), -1 when no
    /// answer came, -2 when the answer could not be read.
    /// </summary>
    public class Client
    {
        /// <summary>Environment variable holding the server's base URL; unset means DefaultUrl.</summary>
        public const string UrlVariable = "SGCENTER_URL";
        /// <summary>
        /// Ends in a slash because Send appends the call's name directly, e.g. DefaultUrl +
        /// "start".
        /// </summary>
        public const string DefaultUrl = "http://127.0.0.1:8780/";

        private readonly string serverUrl;
        private readonly string form;
        /// <summary>
        /// Empty rather than null until the first successful Start or Check; Read swaps in whole
        /// new arrays instead of changing these.
        /// </summary>
        private volatile Offer[] offers = new Offer[0];
        private volatile Reward[] rewards = new Reward[0];
        private volatile bool startSent;
        private volatile string myRewardUrl;
        private volatile int myRewardAmount;

        public Client(string appKey, string userId, Platform platform, bool test)
        {
            string url = Environment.GetEnvironmentVariable(UrlVariable);
            serverUrl = string.IsNullOrEmpty(url) ? DefaultUrl : url.TrimEnd('/') + "/";
            Test = test;
            // Null keys are sent as empty strings and the platform as its unescaped enum name. The
            // form has no trailing '&', so each call's own fields must begin with one, as Offer's
            // do.
            form = "appKey=" + Uri.EscapeDataString(appKey ?? string.Empty) + "&userId=" + Uri.EscapeDataString(userId ?? string.Empty)
                + "&platform=" + platform + "&test=" + (test ? 1 : 0);
        }

        public bool Test { get; private set; }

        /// <summary>True once a Start has been answered with success.</summary>
        public bool StartSent { get { return startSent; } }

        /// <summary>The offers, rewards and my-reward of the last successful Start or Check.</summary>
        public IEnumerable<Offer> Offers { get { return offers; } }
        public IEnumerable<Reward> Rewards { get { return rewards; } }
        public int MyRewardAmount { get { return myRewardAmount; } }
        public string MyRewardUrl { get { return myRewardUrl; } }

        public void Start(Action<int, string> callback)
        {
            // StartSent becomes true only after Read has parsed the whole answer, and before the
            // callback runs; an unreadable answer leaves it false.
            Send("start", string.Empty, answer => { Read(answer); startSent = true; }, callback);
        }

        public void Check(Action<int, string> callback)
        {
            Send("check", string.Empty, Read, callback);
        }

        /// <summary>Reports an offer the player was shown and closed (clicked false) or clicked.</summary>
        public void Offer(long id, bool clicked, Action<int, string> callback)
        {
            // With no reader the answer is only parsed as XML, and the cached offers and rewards
            // stay as they were.
            Send("offer", "&id=" + id + "&clicked=" + (clicked ? 1 : 0), null, callback);
        }

        /// <summary>
        /// Everything is parsed into locals before any field is set. A bad attribute therefore
        /// keeps the previous cache and makes Send report -2; for example, a missing id gives ""
        /// and XmlConvert throws FormatException.
        /// </summary>
        private void Read(XmlElement answer)
        {
            // An answer without offers gives an empty array and so clears the old ones. An absent
            // rewarded attribute is false; otherwise XmlConvert reads true, false, 1 or 0.
            Offer[] newOffers = answer.SelectNodes("Offers/Offer").Cast<XmlElement>().Select(e => new Offer
            {
                id = XmlConvert.ToInt64(e.GetAttribute("id")),
                applicationLink = e.GetAttribute("applicationLink"),
                rewarded = e.HasAttribute("rewarded") && XmlConvert.ToBoolean(e.GetAttribute("rewarded")),
                landscapeImage = e.GetAttribute("landscapeImage"),
                portraitImage = e.GetAttribute("portraitImage"),
                landscapeCloseButtonCoords = e.GetAttribute("landscapeCloseButtonCoords"),
                portraitCloseButtonCoords = e.GetAttribute("portraitCloseButtonCoords"),
                bgColor = e.GetAttribute("bgColor"),
                rewardLabelColor = e.GetAttribute("rewardLabelColor")
            }).ToArray();
            Reward[] newRewards = answer.SelectNodes("Rewards/Reward").Cast<XmlElement>().Select(e => new Reward
            {
                id = XmlConvert.ToInt64(e.GetAttribute("id")),
                amount = XmlConvert.ToInt32(e.GetAttribute("amount"))
            }).ToArray();
            // Without a MyReward child the amount drops to 0 and the URL to null.
            XmlElement my = answer["MyReward"];
            myRewardAmount = my != null ? XmlConvert.ToInt32(my.GetAttribute("amount")) : 0;
            myRewardUrl = my != null ? my.GetAttribute("url") : null;
            offers = newOffers;
            rewards = newRewards;
        }

        private void Send(string action, string fields, Action<XmlElement> read, Action<int, string> callback)
        {
            byte[] body = Encoding.UTF8.GetBytes(form + fields);
            ThreadPool.QueueUserWorkItem(_ =>
            {
                int error = 0;
                string message = "OK";
                try
                {
                    var request = (HttpWebRequest)WebRequest.Create(serverUrl + action);
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";
                    // A timeout throws WebException without a response, so it reports -1.
                    request.Timeout = 15000;
                    using (Stream stream = request.GetRequestStream())
                        stream.Write(body, 0, body.Length);
                    // GetResponse throws WebException for non-success statuses, so only 2xx
                    // answers get here.
                    using (WebResponse response = request.GetResponse())
                    {
                        XmlElement answer = Load(response);
                        // The reader runs inside the try, so its conversion failures are also
                        // reported as -2.
                        if (read != null)
                            read(answer);
                    }
                }
                catch (WebException e)
                {
                    var response = e.Response as HttpWebResponse;
                    // For example a 404 answer gives error 404; no response at all gives -1.
                    error = response != null ? (int)response.StatusCode : -1;
                    message = e.Message;
                    if (response != null)
                    {
                        // A body that is not XML leaves the exception's own message.
                        try { message = Load(response).InnerText; }
                        catch (XmlException) { }
                        response.Close();
                    }
                }
                catch (Exception e) when (e is XmlException || e is FormatException || e is OverflowException)
                {
                    error = -2;
                    message = "Unreadable answer from " + serverUrl + action + ": " + e.Message;
                }
                catch (Exception e)
                {
                    error = -1;
                    message = e.Message;
                }

                // A null callback still sends the request and updates the cache.
                if (callback == null)
                    return;
                // Callback exceptions are logged instead of escaping, since an unhandled exception
                // on a pool thread ends the process.
                try { callback(error, message); }
                catch (Exception e) { UnityEngine.Debug.LogError("SGCenter client callback failed: " + e); }
            });
        }

        private static XmlElement Load(WebResponse response)
        {
            var doc = new XmlDocument();
            using (Stream stream = response.GetResponseStream())
                doc.Load(stream);
            return doc.DocumentElement;
        }
    }
}
