// Stands in for the NGUI toolkit's widgets: UIWidget, UILabel, UISprite, UITexture, UIAtlas, UISpriteData.
// Written from how the game's scripts call them; widgets keep what is set on them.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public Color color = Color.white;
	public int depth;
	public Pivot pivot = Pivot.Center;
	public virtual int width { get; set; } = 100;
	public virtual int height { get; set; } = 100;
	Transform mAnchor;

	public float alpha { get { return color.a; } set { color.a = value; } }

	/// <summary>Anchors the widget to a target; nothing is laid out headless, so the target is only kept.</summary>
	public void SetAnchor(Transform t) { mAnchor = t; }

	protected virtual void Awake() { }

	/// <summary>Called by the game to refresh a widget at once; there is no geometry to rebuild headless.</summary>
	public void Update() { }
}

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline }
	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

	string mText = "";
	public string text { get { return mText; } set { mText = value ?? ""; } }
	public int fontSize = 16;
	public FontStyle fontStyle = FontStyle.Normal;
	public Effect effectStyle = Effect.None;
	public Vector2 effectDistance = new Vector2(1f, 1f);
	public Color effectColor = Color.black;
	public int spacingX, spacingY;
	public Overflow overflowMethod = Overflow.ShrinkContent;
	public int maxLineCount;
	public Object ambigiousFont;

	/// <summary>The text as the label prints it, symbols included (callers count offsets in it).</summary>
	public string processedText { get { return mText; } }

	/// <summary>Size of the printed text: each visible character is fontSize square, lines wrap at the widget width.</summary>
	public Vector2 printedSize
	{
		get
		{
			if (mText.Length == 0) return new Vector2(0f, 0f);
			int perLine = overflowMethod == Overflow.ResizeFreely || width <= 0 ? int.MaxValue
				: Mathf.Max(1, (width + spacingX) / Mathf.Max(1, fontSize + spacingX));
			int lines = 0, widest = 0;
			foreach (string line in mText.Split('\n'))
			{
				int n = 0;
				for (int i = 0; i < line.Length; )
				{
					if (NGUIText.ParseSymbol(line, ref i)) continue;
					++n; ++i;
				}
				lines += n <= perLine ? 1 : (n + perLine - 1) / perLine;
				widest = Mathf.Max(widest, Mathf.Min(n, perLine));
			}
			if (maxLineCount > 0) lines = Mathf.Min(lines, maxLineCount);
			return new Vector2(widest * fontSize + Mathf.Max(0, widest - 1) * spacingX,
				lines * fontSize + (lines - 1) * spacingY);
		}
	}

	/// <summary>With ResizeHeight the label is as tall as its printed text.</summary>
	public override int height
	{
		get { return overflowMethod == Overflow.ResizeHeight ? Mathf.RoundToInt(printedSize.y) : base.height; }
		set { base.height = value; }
	}
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	// Empty, not null, when unset: the engine's serialization gives a widget's string fields "".
	public string spriteName = "";
	float mFill = 1f;
	public float fillAmount { get { return mFill; } set { mFill = Mathf.Clamp01(value); } }
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
	public Material material;
	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
}

public class UIAtlas : MonoBehaviour
{
	public List<UISpriteData> spriteList = new List<UISpriteData>();
}

public class UISpriteData
{
	public string name = "Sprite";
}
