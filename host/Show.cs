// What a player would see: the texts, buttons, toggles and input fields on screen, and the boards
// that the scene adds.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

static class Show
{
	// Extra sections a scene prints, such as the two boards of MainScene.
	public static readonly List<Func<string>> Sections = new List<Func<string>>();

	/// <summary>
	/// Hidden means scaled below 0.01 on x or y, or more than one pixel off the screen. With no
	/// main camera, any object with a real scale counts as shown.
	/// </summary>
	public static bool OnScreen(GameObject g)
	{
		Vector3 scale = g.transform.lossyScale;
		if (System.Math.Abs(scale.x) < 0.01f || System.Math.Abs(scale.y) < 0.01f) return false;
		Camera cam = Camera.main;
		if (cam == null) return true;
		Vector3 p = cam.WorldToScreenPoint(g.transform.position);
		return p.x >= -1 && p.x <= UnityEngine.Screen.width + 1 && p.y >= -1 && p.y <= UnityEngine.Screen.height + 1;
	}

	public static string Screen()
	{
		StringBuilder sb = new StringBuilder("== " + Application.loadedLevelName + " ==\n");
		List<string> buttons = new List<string>();
		HashSet<Text> inRows = new HashSet<Text>();
		foreach (GameObject g in UnityEngine.Object.FindObjectsOfType<GameObject>().Where(OnScreen))
		{
			// A list row (statistics, players) prints its texts on one line.
			if (g.GetComponent<DefaultListEntry>() != null || g.GetComponent<ListEntryPlayer>() != null)
			{
				Text[] cells = g.GetComponentsInChildren<Text>().Where(c => c.enabled && c.text.Trim().Length > 0).ToArray();
				inRows.UnionWith(cells);
				if (cells.Length > 0) sb.AppendLine("  " + string.Join(" ", cells.Select(c => c.text)));
			}
			Text t = g.GetComponent<Text>();
			// A text already printed with its list row is not printed again on its own.
			if (inRows.Contains(t)) t = null;
			InputField f = g.GetComponent<InputField>();
			tk2dUIToggleControl toggle = g.GetComponent<tk2dUIToggleControl>();
			// An enabled input field prints its value. Below, a text under an input field or named
			// Label is left out, since its field or parent text already shows it.
			if (f != null && f.enabled) sb.AppendLine("  [" + g.name + "] = \"" + f.text + "\"");
			else if (t != null && t.enabled && t.color.a > 0.01f && t.text.Trim().Length > 0 && g.name != "Label" && (t.transform.parent == null || t.transform.parent.GetComponent<InputField>() == null))
			{
				Transform label = t.transform.Find("Label");
				sb.AppendLine("  " + (label != null ? label.GetComponent<Text>().text + " " : "") + t.text.Replace("\n", " / "));
			}
			tk2dBaseSprite sprite = g.GetComponent<tk2dBaseSprite>();
			Renderer shown = g.GetComponent<Renderer>();
			if (sprite != null && sprite.Collection != null && sprite.spriteId >= 0 && sprite.spriteId < sprite.Collection.spriteDefinitions.Count
				&& (shown == null || shown.enabled) && !string.IsNullOrEmpty(sprite.Collection.spriteDefinitions[sprite.spriteId].name))
				sb.AppendLine("  (" + g.name + ": " + sprite.Collection.spriteDefinitions[sprite.spriteId].name + ")");
			// A toggle shows its state, as ToggleOnlineFriends[x], and is not listed again as a
			// plain button.
			if (toggle != null && toggle.enabled) buttons.Add(g.name + (toggle.IsOn ? "[x]" : "[ ]"));
			else if ((g.GetComponent<tk2dUIItem>() != null && g.GetComponent<tk2dUIItem>().enabled) || (g.GetComponent<Button>() != null && g.GetComponent<Button>().interactable))
				buttons.Add(g.name);
		}
		if (buttons.Count > 0) sb.AppendLine("  buttons: " + string.Join(", ", buttons));
		foreach (Func<string> section in Sections) sb.Append(section());
		return sb.ToString();
	}
}
