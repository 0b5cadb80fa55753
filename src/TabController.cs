/*
 * Switches the tab icon between the "hitpoint_glow" sprite when on and "hitpoint_circle" when off;
 * background is left untouched.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class TabController : MonoBehaviour {

	public tk2dSprite icon;
	public tk2dSlicedSprite background;
	
	public void SetState(bool isOn)
	{
		if(isOn)
		{
			icon.SetSprite("hitpoint_glow");
		}
		else
		{
			icon.SetSprite("hitpoint_circle");
		}
	}
}
