using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Photos taken in game, kept as PNG files (full size and thumbnail) under
/// persistentDataPath/Screenshots with an index of ids and view counts. Ids start at 1, as 0
/// means no photo. Screenshots lists them oldest first.
/// </summary>
public class ScreenshotManager : Singleton<ScreenshotManager>
{
	public class Screenshot
	{
		public int screenshotId;
		public int viewCount;
	}

	public delegate CameraTarget CameraTargetCallback();

	// Thumbnails are this many pixels high.
	public int thumbnailHeight = 128;

	private List<Screenshot> m_screenshots = new List<Screenshot>();
	private Dictionary<Object, Texture2D> m_loadedTextures = new Dictionary<Object, Texture2D>();

	public List<Screenshot> Screenshots
	{
		get { return m_screenshots; }
	}

	private static string Folder
	{
		get { return Path.Combine(Application.persistentDataPath, "Screenshots"); }
	}

	private static string IndexPath
	{
		get { return Path.Combine(Folder, "index.txt"); }
	}

	public string GetImageFullPath(int screenshotId)
	{
		return Path.Combine(Folder, screenshotId + ".png");
	}

	private string GetThumbnailPath(int screenshotId)
	{
		return Path.Combine(Folder, screenshotId + "_thumb.png");
	}

	/// <summary>
	/// Captures the main camera at the end of the frame: a square as high as the screen, its
	/// middle cropX of the screen width off centre, rendered samplingRatio times the screen's
	/// resolution. A camera target callback places the camera first. onTaken gets the new id.
	/// </summary>
	public void TakeScreenshot(System.Action<int> onTaken, float cropX, float samplingRatio, CameraTargetCallback cameraTargetCallback)
	{
		StartCoroutine(Capture(onTaken, cropX, samplingRatio, cameraTargetCallback));
	}

	private IEnumerator Capture(System.Action<int> onTaken, float cropX, float samplingRatio, CameraTargetCallback cameraTargetCallback)
	{
		if (cameraTargetCallback != null)
		{
			MainCamera.Instance.ApplyTarget(cameraTargetCallback());
		}
		yield return new WaitForEndOfFrame();

		int screenshotId = 1;
		m_screenshots.ForEach(s => screenshotId = Mathf.Max(screenshotId, s.screenshotId + 1));

		Directory.CreateDirectory(Folder);
		Camera camera = MainCamera.Instance.GetComponent<Camera>();
		File.WriteAllBytes(GetImageFullPath(screenshotId), Render(camera, Screen.height * samplingRatio, cropX));
		File.WriteAllBytes(GetThumbnailPath(screenshotId), Render(camera, thumbnailHeight, cropX));

		Screenshot screenshot = new Screenshot();
		screenshot.screenshotId = screenshotId;
		m_screenshots.Add(screenshot);
		SaveIndex();

		onTaken(screenshotId);
	}

	// Renders the camera alone (no UI) and encodes the square crop, size pixels a side, as PNG.
	private byte[] Render(Camera camera, float size, float cropX)
	{
		int height = Mathf.RoundToInt(size);
		int width = Mathf.RoundToInt(size * Screen.width / Screen.height);
		RenderTexture target = new RenderTexture(width, height, 24);
		camera.targetTexture = target;
		camera.Render();
		camera.targetTexture = null;

		RenderTexture.active = target;
		Texture2D image = new Texture2D(height, height);
		image.ReadPixels(new Rect(width * (0.5f + cropX) - height * 0.5f, 0f, height, height), 0, 0);
		image.Apply();
		RenderTexture.active = null;

		byte[] png = image.EncodeToPNG();
		Destroy(image);
		Destroy(target);
		return png;
	}

	public void LoadImage(UITexture texture, int screenshotId)
	{
		texture.mainTexture = LoadTexture(texture, GetImageFullPath(screenshotId));
	}

	public void UnloadImage(UITexture texture, int screenshotId)
	{
		if (UnloadTexture(texture))
			texture.mainTexture = null;
	}

	public void LoadThumbnailImage(UITexture texture, int screenshotId)
	{
		texture.mainTexture = LoadTexture(texture, GetThumbnailPath(screenshotId));
	}

	public void LoadThumbnailImage(Material material, int screenshotId)
	{
		material.mainTexture = LoadTexture(material, GetThumbnailPath(screenshotId));
	}

	public void UnloadThumbnailImage(UITexture texture, int screenshotId)
	{
		if (UnloadTexture(texture))
			texture.mainTexture = null;
	}

	public void UnloadThumbnailImage(Material material, int screenshotId)
	{
		if (UnloadTexture(material))
			material.mainTexture = null;
	}

	// The texture loaded for each holder is remembered, so unloading frees only that one and
	// leaves a holder's own texture alone.
	private Texture2D LoadTexture(Object holder, string path)
	{
		UnloadTexture(holder);
		Texture2D texture = new Texture2D(2, 2);
		texture.LoadImage(File.ReadAllBytes(path));
		m_loadedTextures[holder] = texture;
		return texture;
	}

	private bool UnloadTexture(Object holder)
	{
		Texture2D texture;
		if (!m_loadedTextures.TryGetValue(holder, out texture))
		{
			return false;
		}
		m_loadedTextures.Remove(holder);
		Destroy(texture);
		return true;
	}

	public void DeleteImage(int screenshotId)
	{
		File.Delete(GetImageFullPath(screenshotId));
		File.Delete(GetThumbnailPath(screenshotId));
		m_screenshots.RemoveAll(s => s.screenshotId == screenshotId);
		SaveIndex();
	}

	public void AddScreenshotViewCount(int screenshotId)
	{
		m_screenshots.Find(s => s.screenshotId == screenshotId).viewCount++;
		SaveIndex();
	}

	/// <summary>
	/// Photos never viewed count as viewed once.
	/// </summary>
	public void MarkAllScreenshotsViewed()
	{
		m_screenshots.ForEach(s => s.viewCount = Mathf.Max(1, s.viewCount));
		SaveIndex();
	}

	// One "id viewCount" line a photo, oldest first.
	private void SaveIndex()
	{
		Directory.CreateDirectory(Folder);
		File.WriteAllLines(IndexPath, m_screenshots.ConvertAll(s => s.screenshotId + " " + s.viewCount));
	}

	protected override void Awake()
	{
		base.Awake();
		if (File.Exists(IndexPath))
		{
			foreach (string line in File.ReadAllLines(IndexPath))
			{
				string[] values = line.Split(' ');
				Screenshot screenshot = new Screenshot();
				screenshot.screenshotId = int.Parse(values[0]);
				screenshot.viewCount = int.Parse(values[1]);
				m_screenshots.Add(screenshot);
			}
		}
	}
}
