/*
 * Holds the UI references that one player row in a list fills in, together with the TNet player it
 * shows.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListEntryPlayer : MonoBehaviour
{
	public tk2dSprite countryFlag;
	public Text textName;
	public tk2dSlicedSprite background;
	public tk2dSlicedSprite background2;
	public Text textWon;
	public Text textLost;
	public Text textStatus;
	public Text textNoFriendInfo;
	public tk2dSprite spriteSeries;
	public Text textSeries;

	public TNet.Player player;
}
