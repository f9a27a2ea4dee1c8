/*
 * Colors the text between braces once at Start: "Go {now}" becomes "Go [RRGGBB]now[-]", using the
 * highlight color's hex.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class MenuTextHighlight : MonoBehaviour {
	public Color m_highlightColor = Color.yellow;
	
	// Use this for initialization
	public void Start () {
		UILabel label = GetComponent<UILabel>();
		if(label && label.text != string.Empty) {
			string text = label.text;
			text = text.Replace("{", "[" + NGUIText.EncodeColor(m_highlightColor) + "]");
			text = text.Replace("}", "[-]");
			label.text = text;
		}
	}
}
