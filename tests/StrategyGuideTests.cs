using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// The strategy guide: chapter picker, key and page views, pages turned with wrapping, the last
/// page saved and reopened, pages read from the cache folders or downloaded through WWW. The
/// guide's server is the local GuideServer, reached as the http_proxy; a page image is a tiny PNG
/// whose width tells chapter and page (21 is chapter 2, page 1).
/// </summary>
public class StrategyGuideTests : LevelTest, IDisposable
{
	readonly string folder = Path.Combine(Path.GetTempPath(), "guide-" + Guid.NewGuid().ToString("N"));
	readonly string proxyBefore = Environment.GetEnvironmentVariable("http_proxy");
	readonly GuideServer server;
	StrategyGuide guide;

	public StrategyGuideTests()
	{
		foreach (int chapter in new[] { 1, 2 })
		{
			for (int page = 1; page <= 3; page++)
			{
				Write(Path.Combine(folder, "server", "Chapter_" + chapter, "page0" + page + ".jpg"), Png(10 * chapter + page));
			}
		}
		File.Delete(Path.Combine(folder, "server", "Chapter_2", "page02.jpg"));
		server = new GuideServer(Path.Combine(folder, "server"));
		Environment.SetEnvironmentVariable("http_proxy", server.Url);
	}

	void IDisposable.Dispose()
	{
		Environment.SetEnvironmentVariable("http_proxy", proxyBefore);
		server.Dispose();
		Directory.Delete(folder, true);
		Dispose();
	}

	static void Write(string path, byte[] bytes)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllBytes(path, bytes);
	}

	/// <summary>A real PNG image, black, width by 1 pixels.</summary>
	static byte[] Png(int width)
	{
		MemoryStream png = new MemoryStream();
		png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
		Chunk(png, "IHDR", BigEndian(width).Concat(BigEndian(1)).Concat(new byte[] { 8, 2, 0, 0, 0 }).ToArray());
		MemoryStream pixels = new MemoryStream();
		using (ZLibStream zlib = new ZLibStream(pixels, CompressionLevel.Optimal))
		{
			zlib.Write(new byte[1 + 3 * width]);
		}
		Chunk(png, "IDAT", pixels.ToArray());
		Chunk(png, "IEND", new byte[0]);
		return png.ToArray();
	}

	static void Chunk(Stream png, string type, byte[] data)
	{
		byte[] typed = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
		uint crc = 0xFFFFFFFF;
		foreach (byte b in typed)
		{
			crc ^= b;
			for (int bit = 0; bit < 8; bit++)
			{
				crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
		}
		png.Write(BigEndian(data.Length));
		png.Write(typed);
		png.Write(BigEndian((int)~crc));
	}

	static byte[] BigEndian(int value)
	{
		return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
	}

	/// <summary>
	/// The guide's scene: the chapter picker's buttons (named after their chapters), the page view
	/// with its two page quads and arrows, the key, the top buttons and the network-loading book.
	/// </summary>
	void OpenGuide()
	{
		Engine.RegisterScene("StrategyGuide", () =>
		{
			GameObject go = new GameObject("StrategyGuide");
			go.transform.position = new Vector3(0, 0, Z);
			guide = go.AddComponent<StrategyGuide>();
			guide.OurSceneName = Scene.StrategyGuide;
			guide.numPagesPerChapter = new[] { 3, 3, 3, 3, 3 };
			guide.chapterSelector = Child(go, "chapterSelector");
			Button<GUIButton>(guide.chapterSelector, "Chapter_1", -200, 0);
			Button<GUIButton>(guide.chapterSelector, "Chapter_2", 200, 0);
			guide.pageDisplayer = Child(go, "pageDisplayer");
			guide.frontPage = Child(guide.pageDisplayer, "front");
			guide.frontPage.AddComponent<MeshRenderer>();
			guide.rearPage = Child(guide.pageDisplayer, "rear");
			guide.rearPage.AddComponent<MeshRenderer>();
			guide.nextButton = Button<GUIButton>(guide.pageDisplayer, "next", 300, -250).gameObject;
			guide.prevButton = Button<GUIButton>(guide.pageDisplayer, "prev", -300, -250).gameObject;
			guide.strategyGuideKey = Child(go, "key");
			guide.chapterButton = Button<GUIButton>(go, "btn_chapters", -300, 250).gameObject;
			guide.keyButton = Button<GUIButton>(go, "btn_key", 0, 250).gameObject;
			guide.closeButton = Button<GUIButton>(go, "btn_close", 300, 250).gameObject;
			guide.loadingFromNetworkBook = Child(go, "loadingBook");
			guide.loadingFromNetworkBook.AddComponent<MeshRenderer>();
			Child(go, "DownloadManager").AddComponent<DownloadManager>();
		});
		// As the main menu's button opens it.
		Travel(() => StrategyGuide.OpenStrategyGuide(true));
	}

	/// <summary>The game with the app's data folder in the test's folder (the caches sit beside it).</summary>
	void StartGameWithGuide()
	{
		StartGame();
		Application.dataPath = Path.Combine(folder, "app", "Game.app", "Data");
		Engine.RegisterScene("MainMenu", () => new GameObject("MainMenu").AddComponent<SceneRoot>().OurSceneName = Scene.MainMenu);
		OpenGuide();
	}

	/// <summary>Frames, each a little real time apart so a download can arrive, until done.</summary>
	static bool Until(Func<bool> done)
	{
		return Engine.RunUntil(() =>
		{
			Thread.Sleep(10);
			return done();
		}, 20f);
	}

	/// <summary>The page on the front quad, as its image width (0 when none).</summary>
	int Shown()
	{
		Texture page = guide.frontPage.renderer.material.mainTexture;
		return page == null ? 0 : page.width;
	}

	void Turn(string button, int expected)
	{
		TapOn(GameObject.Find("StrategyGuide/" + (button.StartsWith("btn_") ? button : "pageDisplayer/" + button)));
		Assert.True(Until(() => Shown() == expected), "expected page " + expected + ", shown " + Shown());
		Engine.Run(0.5f);
	}

	string[] Downloaded()
	{
		return server.Requests.Select(url => url.Substring(url.LastIndexOf("Chapter_"))).ToArray();
	}

	[Fact]
	public void APickedChaptersPagesAreDownloadedTurnedRoundBothWaysAndTheGuideReopensWhereItWasSaved()
	{
		StartGameWithGuide();
		Assert.True(guide.chapterSelector.activeSelf);
		Assert.False(guide.pageDisplayer.activeSelf);

		TapOn(GameObject.Find("StrategyGuide/chapterSelector/Chapter_1"));
		Assert.True(Until(() => Shown() == 11));
		Assert.Equal(new[] { "Chapter_1/page01.jpg" }, Downloaded());
		Assert.False(guide.chapterSelector.activeSelf);
		Assert.True(guide.pageDisplayer.activeSelf);

		Turn("next", 12);
		Turn("next", 13);
		Turn("next", 11);
		Turn("prev", 13);
		Turn("prev", 12);

		TapOn(guide.keyButton);
		Assert.True(guide.strategyGuideKey.activeSelf);
		Assert.False(guide.pageDisplayer.activeSelf);
		TapOn(guide.chapterButton);
		Assert.True(guide.chapterSelector.activeSelf);
		TapOn(GameObject.Find("StrategyGuide/chapterSelector/Chapter_1"));
		Assert.True(Until(() => Shown() == 11));

		// The page on show is saved, not the neighbour fetched ahead of it.
		Turn("next", 12);
		SceneState saved = Saved("StrategyGuide");
		Assert.Equal("Chapter_1", saved.getValue("lastChapterViewed"));
		Assert.Equal("2", saved.getValue("lastPageViewed"));
		Travel(() => TapOn(guide.closeButton));
		Assert.Equal(Scene.MainMenu, SceneManager.Instance.currentScene);

		OpenGuide();
		Assert.True(Until(() => Shown() == 12));
		Assert.True(guide.pageDisplayer.activeSelf);
		Assert.False(guide.chapterSelector.activeSelf);
	}

	[Fact]
	public void APageIsReadFromTheDocumentsCacheThenTheShippedCacheAndOnlyThenDownloaded()
	{
		StartGameWithGuide();
		TapOn(GameObject.Find("StrategyGuide/chapterSelector/Chapter_1"));
		Assert.True(Until(() => Shown() == 11));
		// A cached page's file is its URL without separators, as a .png.
		string url = server.Requests.Single();
		Func<string, string> cacheName = page => url.Replace("page01", page).Replace("/", "").Replace(":", "").Replace(".", "").Replace("_", "") + ".png";
		Write(Path.Combine(folder, "app", "Documents", cacheName("page02")), Png(92));
		Write(Path.Combine(folder, "app", "Game.app", "TextureCache", cacheName("page02")), Png(82));
		Write(Path.Combine(folder, "app", "Game.app", "TextureCache", cacheName("page03")), Png(83));

		Turn("next", 92);
		Turn("next", 83);

		Assert.DoesNotContain("Chapter_1/page02.jpg", Downloaded());
		Assert.DoesNotContain("Chapter_1/page03.jpg", Downloaded());
	}

	[Theory]
	[InlineData(NetworkReachability.NotReachable, "A working internet connection is needed to view the Strategy Guide.")]
	[InlineData(NetworkReachability.ReachableViaLocalAreaNetwork, "404 Not Found")]
	public void APageThatCannotBeHadLeavesThePageBlankAndLogsWhy(NetworkReachability reachability, string error)
	{
		StartGameWithGuide();
		TapOn(GameObject.Find("StrategyGuide/chapterSelector/Chapter_2"));
		Assert.True(Until(() => Shown() == 21));
		Application.internetReachability = reachability;

		TapOn(guide.nextButton);
		Assert.True(Until(() => Engine.Log.Contains("Error: " + error)));
		Engine.Run(2f);

		Assert.Equal(21, Shown());
		Assert.Equal(0f, guide.loadingFromNetworkBook.renderer.material.color.a);
	}
}
