// Stand-in for TextMeshPro's text: a graphic holding its text and how it wraps.
using UnityEngine.UI;

namespace TMPro;

public enum TextWrappingModes
{
	NoWrap,
	Normal
}

public class TMP_Text : Graphic
{
	public string text { get; set; }

	public TextWrappingModes textWrappingMode { get; set; } = TextWrappingModes.Normal;
}
