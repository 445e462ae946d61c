// Stand-in for NGUI's widgets (UIRect, UIWidget, UIBasicSprite, UISprite, UITexture, UILabel, UIDrawCall, UIFont, UIAtlas): they keep text, sprite names, colours, alpha, fill, depth and size; drawing is not rebuilt.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public Color color = Color.white;
	public Pivot pivot = Pivot.Center;
	public int depth;
	public int width = 100;
	public int height = 100;

	public override float alpha { get { return color.a; } set { color.a = value; } }
	public Vector2 localSize { get { return new Vector2(width, height); } }
	/// <summary>Nothing is drawn, so a widget never has a draw call.</summary>
	public UIDrawCall drawCall { get { return null; } }
}

public class UIDrawCall : MonoBehaviour
{
	public int renderQueue;
}

public class UIBasicSprite : UIWidget
{
	float mFillAmount = 1f;
	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

public class UISprite : UIBasicSprite
{
	public UIAtlas atlas;
	public string spriteName;
}

public class UITexture : UIBasicSprite
{
	public Texture mainTexture;
}

public class UILabel : UIWidget
{
	public string text = "";
	public UIFont bitmapFont;
	public Font trueTypeFont;
	public int fontSize = 16;
	public int spacingX;
	public int spacingY;

	/// <summary>No glyphs are laid out: an estimate of half a font size per character and one font size (plus spacing) per line.</summary>
	public Vector2 printedSize
	{
		get
		{
			if (string.IsNullOrEmpty(text)) return Vector2.zero;
			string[] lines = text.Split('\n');
			int longest = 0;
			foreach (string line in lines) longest = Mathf.Max(longest, line.Length);
			return new Vector2(longest * (fontSize * 0.5f + spacingX), lines.Length * (fontSize + spacingY));
		}
	}
}

public class UIFont : MonoBehaviour
{
}

public class UIAtlas : MonoBehaviour
{
}
