// Stand-in for the strategy guide's page server: a local HTTP server on 127.0.0.1 that serves page images from a folder (reached as the http_proxy).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

/// <summary>
/// Answers each GET with the file of the folder whose relative path ends the requested path
/// (so "Chapter_1/page01.jpg" answers any URL ending in it, as a proxy sees it), else 404.
/// </summary>
public sealed class GuideServer : IDisposable
{
	private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
	private readonly string folder;
	private readonly List<string> requests = new List<string>();

	public GuideServer(string folder)
	{
		this.folder = folder;
		listener.Start();
		Task.Run(Serve);
	}

	/// <summary>The server's address, for the http_proxy setting.</summary>
	public string Url
	{
		get { return "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/"; }
	}

	/// <summary>The URLs asked for, in order.</summary>
	public string[] Requests
	{
		get { lock (requests) { return requests.ToArray(); } }
	}

	private async Task Serve()
	{
		while (true)
		{
			TcpClient client;
			try
			{
				client = await listener.AcceptTcpClientAsync();
			}
			catch (Exception)
			{
				return;
			}
			using (client)
			using (NetworkStream stream = client.GetStream())
			{
				string target = ReadRequestTarget(stream);
				lock (requests)
				{
					requests.Add(target);
				}
				string path = Uri.IsWellFormedUriString(target, UriKind.Absolute) ? new Uri(target).AbsolutePath : target;
				string file = Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories)
					.FirstOrDefault(f => path.EndsWith("/" + Path.GetRelativePath(folder, f).Replace('\\', '/')));
				byte[] body = file != null ? File.ReadAllBytes(file) : new byte[0];
				string head = (file != null ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found")
					+ "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
				stream.Write(Encoding.ASCII.GetBytes(head));
				stream.Write(body);
			}
		}
	}

	/// <summary>Reads the request's head; returns the target of its first line ("GET target HTTP/1.1").</summary>
	private static string ReadRequestTarget(NetworkStream stream)
	{
		StringBuilder head = new StringBuilder();
		while (!head.ToString().EndsWith("\r\n\r\n"))
		{
			int b = stream.ReadByte();
			if (b < 0)
			{
				break;
			}
			head.Append((char)b);
		}
		string[] requestLine = head.ToString().Split(new[] { "\r\n" }, StringSplitOptions.None)[0].Split(' ');
		return requestLine.Length > 1 ? requestLine[1] : string.Empty;
	}

	public void Dispose()
	{
		listener.Stop();
	}
}
