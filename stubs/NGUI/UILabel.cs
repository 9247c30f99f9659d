// Stand-in for NGUI: a widget showing text; keeps the text and colours and wraps the text to the label's width.
using System.Text;
using UnityEngine;

public class UILabel : UIWidget
{
	public string text = "";
	public int fontSize = 16;
	public Color effectColor = Color.black;
	public Color gradientTop = Color.white;
	public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f);

	// The text broken into lines that fit the width, a glyph taking half the font size.
	public string processedText
	{
		get
		{
			if (string.IsNullOrEmpty(text)) return "";
			int max = Mathf.Max(1, (int)(width / (fontSize * 0.5f)));
			StringBuilder sb = new StringBuilder();
			foreach (string line in text.Split('\n'))
			{
				int len = 0;
				foreach (string word in line.Split(' '))
				{
					if (len > 0 && len + 1 + word.Length > max) { sb.Append('\n'); len = 0; }
					else if (len > 0) { sb.Append(' '); len++; }
					sb.Append(word);
					len += word.Length;
				}
				sb.Append('\n');
			}
			return sb.ToString(0, sb.Length - 1);
		}
	}
}
