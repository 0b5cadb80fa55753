using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds one generic list row's widgets (statistics rows, chat lines, emoji) and a value of the
/// row's owner (obj1: a chat line index or an emoji sprite name); it has no behaviour.
/// </summary>
public class DefaultListEntry : MonoBehaviour
{
	public Text textTitle;
	public Text textValue;
	public tk2dSlicedSprite background;
	public tk2dSprite imageIcon;
	public tk2dSprite imageIcon2;
	public object obj1;
}
