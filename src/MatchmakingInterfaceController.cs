/*
 * Slides a matchmaking options panel on and off screen and stores which game series the player
 * accepts for matchmaking. Awake derives three positions from the main camera and parks the panel
 * out of sight. popIn and popOut tween between those positions with GoKit and share the
 * popTweenCompleted flag, so an interrupted exit is reversed from wherever it stopped. The static
 * series flags persist through ES2, and validGames folds them into one bitmask.
 */
using System;
using DarkTonic.MasterAudio;
using UnityEngine;

public class MatchmakingInterfaceController : MonoBehaviour
{
	public MatchmakingSeriesController firstEntry;

	public MatchmakingSeriesController secondEntry;

	/// <summary>
	/// True while no tween is running; popIn checks it to decide whether to restart the slide from
	/// offscreenPosition.
	/// </summary>
	private bool popTweenCompleted = true;

	private Vector3 offscreenPosition;

	private Vector3 finalDontYouEverGetInMyWayAgainPosition;

	private Vector3 onscreenPosition;

	private float tweenDuration = 0.5f;

	private static ES2Settings _sgSettings = null;

	private static MatchmakingInterfaceController _instance;

	public const string saveFile = "mm.opt";

	/// <summary>
	/// Created on first use and shared by both stored flags, so every read and write of mm.opt uses
	/// the same encryption settings.
	/// </summary>
	private static ES2Settings sgSettings
	{
		get
		{
			if (_sgSettings == null)
			{
				_sgSettings = new ES2Settings();
				_sgSettings.encrypt = true;
				_sgSettings.encryptionPassword = "ENCRYPTION_PASSWORD_PLACEHOLDER";
			}
			return _sgSettings;
		}
	}

	/// <summary>
	/// Falls back to a scene search if Start has not run yet; OnDestroy clears it so a destroyed
	/// panel is not returned.
	/// </summary>
	public static MatchmakingInterfaceController Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = UnityEngine.Object.FindObjectOfType<MatchmakingInterfaceController>();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Always reports true and discards assignments, so the fleet series is always part of
	/// validGames and nothing is saved for it.
	/// </summary>
	public static bool enableFleetBattleMatchmaking
	{
		get
		{
			return true;
		}
		set
		{
		}
	}

	/// <summary>
	/// Reads as true until a value has been saved under its tag; the space flag below works the
	/// same way with its own tag.
	/// </summary>
	public static bool enableAirBattleMatchmaking
	{
		get
		{
			if (ES2.Exists("mm.opt?tag=bABMM", sgSettings))
			{
				return ES2.Load<bool>("mm.opt?tag=bABMM", sgSettings);
			}
			return true;
		}
		set
		{
			ES2.Save(value, "mm.opt?tag=bABMM", sgSettings);
		}
	}

	public static bool enableSpaceBattleMatchmaking
	{
		get
		{
			if (ES2.Exists("mm.opt?tag=bSBMM", sgSettings))
			{
				return ES2.Load<bool>("mm.opt?tag=bSBMM", sgSettings);
			}
			return true;
		}
		set
		{
			ES2.Save(value, "mm.opt?tag=bSBMM", sgSettings);
		}
	}

	public static string matchmakingPassword => "MATCHMAKING_PASSWORD_PLACEHOLDER";

	/// <summary>
	/// Each enabled series adds its PlayerGameSeries bit; with air disabled, for example, the
	/// result is FleetBattle | SpaceBattle.
	/// </summary>
	public static int validGames
	{
		get
		{
			int mask = 0;
			if (enableFleetBattleMatchmaking)
			{
				mask |= (int)PlayerGameSeries.FleetBattle;
			}
			if (enableAirBattleMatchmaking)
			{
				mask |= (int)PlayerGameSeries.AirBattle;
			}
			if (enableSpaceBattleMatchmaking)
			{
				mask |= (int)PlayerGameSeries.SpaceBattle;
			}
			return mask;
		}
	}

	public static int thisSeries => (int)PlayerGameSeries.FleetBattle;

	private void Awake()
	{
		// The scene-placed position is the on-screen target. Offscreen is one screen height above
		// it, and the parking spot is a further two screen widths to the right.
		onscreenPosition = base.transform.localPosition;
		tk2dCamera cam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<tk2dCamera>();
		offscreenPosition = base.transform.localPosition + cam.ScreenExtents.height * Vector3.up;
		finalDontYouEverGetInMyWayAgainPosition = offscreenPosition + cam.ScreenExtents.width * 2f * Vector3.right;
		base.transform.localPosition = finalDontYouEverGetInMyWayAgainPosition;
	}

	private void Start()
	{
		_instance = this;
		firstEntry.SetSeries(PlayerGameSeries.AirBattle);
		secondEntry.SetSeries(PlayerGameSeries.SpaceBattle);
	}

	private void Update()
	{
	}

	private void OnDestroy()
	{
		_instance = null;
	}

	/// <summary>
	/// After a finished tween the panel is snapped above the screen so it slides down; if a popOut
	/// is still running it is killed and the slide starts from the current spot. The slide waits
	/// tweenDuration first, so with 0.5 s it starts at 0.5 s and ends at 1 s.
	/// </summary>
	public void popIn()
	{
		if (popTweenCompleted)
		{
			base.transform.localPosition = offscreenPosition;
		}
		popTweenCompleted = false;
		Go.killAllTweensWithTarget(base.transform);
		Go.to(base.transform, tweenDuration, new GoTweenConfig().setDelay(tweenDuration).setEaseType(GoEaseType.QuadOut).vector3Prop("localPosition", onscreenPosition)
			.onComplete(delegate
			{
				popTweenCompleted = true;
			}));
	}

	/// <summary>
	/// Killing earlier tweens first keeps a pending popIn from pulling the panel back; on
	/// completion it jumps to the parking spot.
	/// </summary>
	public void popOut()
	{
		popTweenCompleted = false;
		Go.killAllTweensWithTarget(base.transform);
		Go.to(base.transform, tweenDuration, new GoTweenConfig().setEaseType(GoEaseType.QuadIn).vector3Prop("localPosition", offscreenPosition)
			.onComplete(delegate
			{
				popTweenCompleted = true;
				base.transform.localPosition = finalDontYouEverGetInMyWayAgainPosition;
			}));
	}
}
