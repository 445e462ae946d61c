// Stand-in for NGUI's widgets (UIWidget, UISprite, UITexture, UILabel, UIDrawCall, UIFont, UIAtlas): they keep what the screens set (text, sprite, colour, fill, fonts); nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { Left, Center, Right, TopLeft, Top, TopRight, BottomLeft, Bottom, BottomRight }

	public Color color;
	public Pivot pivot;
	public Vector2 localSize;

	public float alpha { get { return color.a; } set { color.a = value; } }
	/// <summary>Nothing is drawn, so no widget has a draw call.</summary>
	public UIDrawCall drawCall { get { return null; } }
}

public class UIDrawCall : MonoBehaviour
{
	public int renderQueue;
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;
	public float fillAmount;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

public class UILabel : UIWidget
{
	public string text;
	public UIFont bitmapFont;
	public Font trueTypeFont;
	public int fontSize, spacingX, spacingY;

	/// <summary>No glyphs are measured: each character counts half the font size wide (plus spacing), each line one font size high (plus spacing).</summary>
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
