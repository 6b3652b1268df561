using UnityEngine;

/// <summary>
/// Frame animation on a sprite sheet: the material's texture holds columns by rows frames, read
/// left to right and top to bottom as in ImageCycler, and each named animation is a run of those
/// frames. While isPlaying the frames advance at the animation's rate; a non-looping animation
/// stops on its last frame and sends OnAnimationFinish upwards.
/// </summary>
public class ImageAnimator : MonoBehaviour
{
	[System.Serializable]
	public class ImageAnimation
	{
		public string name;
		public int firstFrame;
		public int frameCount = 1;
		public float framesPerSecond = 15f;
		public bool loop;
	}

	public int columns = 1;
	public int rows = 1;
	/// <summary>
	/// The first animation is the current one until another is named.
	/// </summary>
	public ImageAnimation[] animations;
	public bool isPlaying;

	private Renderer ourRenderer;
	private int currentAnimation;
	private int currentFrame = -1;
	private float playTime;

	void Awake()
	{
		// A frame held before the object woke is kept.
		if (currentFrame < 0)
		{
			ShowFrame(0);
		}
	}

	void Update()
	{
		if (!isPlaying || Current == null)
		{
			return;
		}
		playTime += Time.deltaTime;
		int frame = (int)(playTime * Current.framesPerSecond);
		if (frame >= Current.frameCount)
		{
			if (Current.loop)
			{
				frame %= Current.frameCount;
			}
			else
			{
				isPlaying = false;
				ShowFrame(Current.frameCount - 1);
				SendMessageUpwards("OnAnimationFinish", SendMessageOptions.DontRequireReceiver);
				return;
			}
		}
		ShowFrame(frame);
	}

	public void OnPlayAnimation()
	{
		playTime = 0f;
		ShowFrame(0);
		isPlaying = true;
	}

	public void OnPlayAnimation(string animationName)
	{
		if (Select(animationName))
		{
			OnPlayAnimation();
		}
	}

	public void HoldAtFirstFrame()
	{
		isPlaying = false;
		ShowFrame(0);
	}

	public void HoldAtLastFrame()
	{
		isPlaying = false;
		if (Current != null)
		{
			ShowFrame(Current.frameCount - 1);
		}
	}

	public void HoldFrame(string animationName, int frame)
	{
		if (Select(animationName))
		{
			isPlaying = false;
			ShowFrame(frame);
		}
	}

	/// <summary>
	/// Seconds the current animation takes to play through once.
	/// </summary>
	public float GetCurrentAnimationLength()
	{
		if (Current == null || Current.framesPerSecond <= 0f)
		{
			return 0f;
		}
		return Current.frameCount / Current.framesPerSecond;
	}

	/// <summary>
	/// Looked up on first use, so frames can be held before the object wakes. Reading material
	/// gives this renderer its own copy, which the localizer may then retexture.
	/// </summary>
	private Renderer Sheet
	{
		get
		{
			if (ourRenderer == null)
			{
				ourRenderer = renderer;
				ourRenderer.material.mainTextureScale = new Vector2(1.0f / columns, 1.0f / rows);
			}
			return ourRenderer;
		}
	}

	private ImageAnimation Current
	{
		get
		{
			if (animations == null || currentAnimation >= animations.Length)
			{
				return null;
			}
			return animations[currentAnimation];
		}
	}

	private bool Select(string animationName)
	{
		for (int i = 0; animations != null && i < animations.Length; i++)
		{
			if (animations[i].name == animationName)
			{
				if (i != currentAnimation)
				{
					currentAnimation = i;
					currentFrame = -1;
				}
				return true;
			}
		}
		Debug.LogError("ImageAnimator " + name + " has no animation named " + animationName);
		return false;
	}

	/// <summary>
	/// Shows a frame of the current animation, clamped to its frames; with frame 3 of a sheet four
	/// wide and four high, the offset is (0.75, 0.75).
	/// </summary>
	private void ShowFrame(int frame)
	{
		if (Current == null)
		{
			return;
		}
		frame = Mathf.Max(0, Mathf.Min(frame, Current.frameCount - 1));
		if (frame == currentFrame)
		{
			return;
		}
		currentFrame = frame;
		int sheetFrame = Current.firstFrame + frame;
		float xOffset = (sheetFrame % columns) / (float)columns;
		float yOffset = 1.0f - ((sheetFrame / columns) + 1) * (1.0f / rows);
		Sheet.material.SetTextureOffset("_MainTex", new Vector2(xOffset, yOffset));
	}
}
