// Stand-in for the SGCenter cross-promo server (the studio's service, not rebuilt here), plain and
// local: it answers the SDK client's start and check with the offers, rewards and my-reward of
// PromoData/offers.xml, serves the images beside that file, and records the offers reported as
// shown or clicked. Run: dotnet run --project stubs/PromoServer [PORT | PREFIX]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace PromoServer
{
    /// <summary>An offer the client reported: shown and closed (Clicked false) or clicked.</summary>
    public class Report
    {
        public long OfferId;
        public bool Clicked;
        public string AppKey;
        public string UserId;
    }

    public class Server
    {
        public const int DefaultPort = 8780;

        private readonly string folder;
        private readonly List<Report> reports = new List<Report>();
        private readonly HashSet<string> rewardsGiven = new HashSet<string>();
        private HttpListener listener;
        private XmlDocument data;

        /// <param name="dataFolder">Folder of offers.xml and the images; default PromoData beside the program.</param>
        public Server(string dataFolder = null)
        {
            folder = dataFolder ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PromoData");
        }

        public static void Main(string[] args)
        {
            string prefix = args.Length == 0 ? "http://127.0.0.1:" + DefaultPort + "/"
                : args[0].StartsWith("http") ? args[0] : "http://127.0.0.1:" + int.Parse(args[0]) + "/";
            new Server().Start(prefix);
            Console.WriteLine("SGCenter stand-in on " + prefix + " (set SGCENTER_URL=" + prefix + " for the game); Ctrl+C stops it");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>The offers reported so far, oldest first.</summary>
        public IList<Report> Reports
        {
            get { lock (reports) return reports.ToArray(); }
        }

        /// <summary>Loads the data file and listens on prefix (e.g. "http://127.0.0.1:8780/").</summary>
        public void Start(string prefix)
        {
            data = new XmlDocument();
            data.Load(Path.Combine(folder, "offers.xml"));
            listener = new HttpListener();
            listener.Prefixes.Add(prefix.TrimEnd('/') + "/");
            listener.Start();
            HttpListener current = listener;
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext context = current.GetContext();
                        ThreadPool.QueueUserWorkItem(_ => Handle(context));
                    }
                }
                catch (HttpListenerException) { } // closed by Stop
                catch (ObjectDisposedException) { }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            if (listener != null)
                listener.Close();
            listener = null;
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string name = request.Url.AbsolutePath.Trim('/');
            try
            {
                if (request.HttpMethod == "GET" && name.EndsWith(".png") && name == Path.GetFileName(name) && File.Exists(Path.Combine(folder, name)))
                {
                    Answer(context, 200, "image/png", File.ReadAllBytes(Path.Combine(folder, name)));
                    return;
                }
                if (request.HttpMethod != "POST" || name != "start" && name != "check" && name != "offer")
                {
                    Error(context, 404, "No " + request.HttpMethod + " " + request.Url.AbsolutePath);
                    return;
                }
                Dictionary<string, string> form = ReadForm(request);
                string appKey = form.ContainsKey("appKey") ? form["appKey"] : null;
                string userId = form.ContainsKey("userId") ? form["userId"] : null;
                if (string.IsNullOrEmpty(appKey) || string.IsNullOrEmpty(userId))
                    Error(context, 400, "appKey and userId are required");
                else if (name == "offer")
                    Record(context, form, appKey, userId);
                else
                {
                    Console.WriteLine(name + ": app " + appKey + ", user " + userId + (form.ContainsKey("test") && form["test"] == "1" ? " [test]" : ""));
                    Answer(context, 200, "text/xml", Encoding.UTF8.GetBytes(State(request.Url, userId)));
                }
            }
            catch (Exception e)
            {
                try { Error(context, 500, e.Message); }
                catch (Exception) { }
            }
        }

        /// <summary>The data file with image names made into URLs on this server; each reward goes to a user once.</summary>
        private string State(Uri requestUrl, string userId)
        {
            var answer = (XmlElement)data.DocumentElement.CloneNode(true);
            foreach (XmlAttribute image in answer.SelectNodes("Offers/Offer/@landscapeImage|Offers/Offer/@portraitImage|MyReward/@url"))
                image.Value = new Uri(requestUrl, image.Value).AbsoluteUri;
            lock (rewardsGiven)
            {
                foreach (XmlElement reward in answer.SelectNodes("Rewards/Reward").Cast<XmlElement>().ToList())
                    if (!rewardsGiven.Add(userId + "/" + reward.GetAttribute("id")))
                        reward.ParentNode.RemoveChild(reward);
            }
            return answer.OuterXml;
        }

        private void Record(HttpListenerContext context, Dictionary<string, string> form, string appKey, string userId)
        {
            long id;
            if (!form.ContainsKey("id") || !long.TryParse(form["id"], out id) || data.SelectSingleNode("//Offers/Offer[@id='" + id + "']") == null)
            {
                Error(context, 404, "No such offer");
                return;
            }
            var report = new Report { OfferId = id, Clicked = form.ContainsKey("clicked") && form["clicked"] == "1", AppKey = appKey, UserId = userId };
            lock (reports)
                reports.Add(report);
            Console.WriteLine("offer " + id + (report.Clicked ? " clicked" : " shown") + ": app " + appKey + ", user " + userId);
            Answer(context, 200, "text/xml", Encoding.UTF8.GetBytes("<Ok/>"));
        }

        private static Dictionary<string, string> ReadForm(HttpListenerRequest request)
        {
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            var form = new Dictionary<string, string>();
            foreach (string pair in body.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split(new[] { '=' }, 2);
                form[Uri.UnescapeDataString(kv[0].Replace('+', ' '))] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1].Replace('+', ' ')) : string.Empty;
            }
            return form;
        }

        private static void Error(HttpListenerContext context, int status, string message)
        {
            Console.WriteLine("error " + status + ": " + message);
            var doc = new XmlDocument();
            doc.AppendChild(doc.CreateElement("Error")).InnerText = message;
            Answer(context, status, "text/xml", Encoding.UTF8.GetBytes(doc.OuterXml));
        }

        private static void Answer(HttpListenerContext context, int status, string type, byte[] body)
        {
            HttpListenerResponse response = context.Response;
            response.StatusCode = status;
            response.ContentType = type;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }
    }
}
