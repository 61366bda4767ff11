// Stands in for the IAS ad feed server: serves the JSON ad feeds and their images from AdFeed/ data files over HTTP on 127.0.0.1.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace AdFeed
{
	public class AdFeedServer : IDisposable
	{
		// GET /ad/<store + size>.json, optionally followed by /true for the HD stream (same feed)
		private static readonly Regex FeedPath = new Regex(@"^/ad/([0-7])\.json(/true)?$");
		private static readonly Regex ImagePath = new Regex(@"^/ad/img/([A-Za-z0-9_-]+\.png)$");

		private readonly HttpListener m_listener;
		private readonly string m_host;
		private readonly string m_dataDir;

		private AdFeedServer(int port)
		{
			m_host = "http://127.0.0.1:" + port;
			m_dataDir = Path.Combine(AppContext.BaseDirectory, "AdFeed", "data");
			m_listener = new HttpListener();
			m_listener.Prefixes.Add(m_host + "/");
			m_listener.Start();
			Task.Run(Serve);
		}

		public string BaseUrl {
			get { return m_host + "/ad/"; }
		}

		public static AdFeedServer Start()
		{
			// Ask the system for a free port, then hand it to the HTTP listener
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return new AdFeedServer(port);
		}

		public void Dispose()
		{
			m_listener.Close();
		}

		private async Task Serve()
		{
			while (true) {
				HttpListenerContext context;
				try {
					context = await m_listener.GetContextAsync();
				} catch (Exception) {
					return;  // listener closed
				}
				Answer(context);
			}
		}

		private void Answer(HttpListenerContext context)
		{
			HttpListenerResponse response = context.Response;
			string path = context.Request.Url.AbsolutePath;
			Match feed = FeedPath.Match(path);
			Match image = ImagePath.Match(path);
			byte[] body = null;

			if (context.Request.HttpMethod == "GET" && feed.Success) {
				string file = Path.Combine(m_dataDir, feed.Groups[1].Value + ".json");
				if (File.Exists(file)) {
					body = Encoding.UTF8.GetBytes(File.ReadAllText(file).Replace("{host}", m_host));
					response.ContentType = "application/json";
				}
			} else if (context.Request.HttpMethod == "GET" && image.Success) {
				string file = Path.Combine(m_dataDir, "img", image.Groups[1].Value);
				if (File.Exists(file)) {
					body = File.ReadAllBytes(file);
					response.ContentType = "image/png";
				}
			}

			if (body == null) {
				response.StatusCode = 404;
				body = Encoding.UTF8.GetBytes("Not found");
				response.ContentType = "text/plain";
			}
			response.ContentLength64 = body.Length;
			response.OutputStream.Write(body, 0, body.Length);
			response.Close();
		}
	}
}
