/*
 * Shows a rank-promotion banner. Start fills in the current rank's name and icon from the shared
 * game state and hides the promoted and next-rank texts. Half a second later a coroutine runs
 * PlayAnimation. It pulses the promoted text with a sound, and when the first pulse ends it
 * reveals the next rank only if the rank table has an entry for it.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;
using UnityEngine.UI;

public class PromotionLayerController : MonoBehaviour {

	public Text textPromoted;
	public Text textRank; // current rank
	public Text textNextRank;
	public Text textNextRankName;

	public tk2dSprite iconRank; // current rank

	void Start() {
		PlayerGameSeries pgs = PlayerGameSeries.FleetBattle;

		int nCurrentRank = SWGM.shared.sgLevel;
		textRank.text = SWGM.shared.GetLocalizedRank(nCurrentRank, pgs);
		string strNextRank = null;

		// The next rank name is only filled in when the rank table has a key for level + 1; at the
		// highest rank it stays unset.
		if(SWGM.shared.htRank.ContainsKey(nCurrentRank + 1)) {
			strNextRank = SWGM.shared.GetLocalizedRank(nCurrentRank + 1,pgs);
			textNextRankName.text = strNextRank;
		}

		textNextRank.enabled = false;
		textNextRankName.enabled = false;
		textPromoted.enabled = false;

		if((pgs == PlayerGameSeries.AirBattle) || (pgs == PlayerGameSeries.SpaceBattle)) {
			iconRank.SetSprite("absb_" + nCurrentRank.ToString());
		} else {
			// The sprite name is the bare rank number, e.g. rank 7 gives "7".
			iconRank.SetSprite("" +nCurrentRank);
		}
		StartCoroutine("startAnimation");
	}

	void OnDestroy() {
		// Stops the scale tweens on the promoted text so they do not run after the layer is gone.
		Go.killAllTweensWithTarget(textPromoted.transform);
	}

	IEnumerator startAnimation() {
		yield return new WaitForSeconds(0.5f);
		PlayAnimation(.25f);
	}

	public void PlayAnimation(float duration) {
	
		MasterAudio.PlaySound("PromoWobble");
		
		textPromoted.enabled = true;
		
		// With duration 0.25, each half is 0.125s and the PingPong pair scales to 1.2 and back in
		// 0.25s. Its completion plays the second sound and shows the next rank.
		Go.to(textPromoted.transform,duration * 0.5f,new GoTweenConfig().setEaseType(GoEaseType.ExpoIn).vector3Prop("localScale",new Vector3(1.2f,1.2f,1.0f)).setIterations(2, GoLoopType.PingPong).onComplete(obj=> { 
			PlayPromoWobble();
		}));
		
		// A second identical pulse, delayed by the full duration so it starts right after the
		// first one ends.
		Go.to(textPromoted.transform, duration * 0.5f, new GoTweenConfig().setDelay(duration).setEaseType(GoEaseType.ExpoIn).setIterations(2, GoLoopType.PingPong).vector3Prop("localScale",new Vector3(1.2f,1.2f,1.0f)));
	}

	void PlayPromoWobble() {
		MasterAudio.PlaySound("PromoWobble");
		if(SWGM.shared.htRank.ContainsKey(SWGM.shared.sgLevel + 1)) {
			textNextRank.enabled = true;		
			textNextRankName.enabled = true;
		}
	}
}
