/*
 * Controls the options popup. It slides down into its scene position when it appears and slides
 * back up before it destroys itself. Awake sets the three checkboxes from the option flags on
 * SWGM.shared. The sound, music and chat handlers flip those flags, apply them to MasterAudio
 * where needed, and save them right away. The other buttons log an analytics event and then share
 * text or open a configured URL.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

public class WindowOptions : MonoBehaviour
{
		private Vector3 offsetOut;
		private Vector3 offsetIn;
	
		public tk2dUIToggleControl checkboxSound;
		public tk2dUIToggleControl checkboxMusic;
		public tk2dUIToggleControl checkboxChat;
		public Text textVersion;

		private float tweenDuration = 0.5f;
	
		void Awake ()
		{			
				// The position the window has in the scene is its on-screen position.
				offsetIn = transform.localPosition;
				tk2dCamera cam = GameObject.FindGameObjectWithTag ("MainCamera").GetComponent<tk2dCamera> ();
				// The hidden position keeps x and z and sets y to 1.8 times the scaled screen
				// height; for a height of 640 that is 1152, well above the visible area.
				offsetOut = new Vector3 (offsetIn.x, cam.ScaledResolution.y * 1.8f, transform.localPosition.z);
				checkboxSound.IsOn = SWGM.shared.optionsSound;
				checkboxMusic.IsOn = SWGM.shared.optionsMusic;
				checkboxChat.IsOn = SWGM.shared.optionsChat;
				textVersion.text = "V " + Application.version;
		}
	
		void Start ()
		{
				// The window is moved to the hidden position before the tween, so it always enters
				// from above.
				transform.localPosition = offsetOut;
				// Uses the current menu controller's duration so this window matches the menu
				// transitions, and falls back to 0.5 seconds.
				tweenDuration = SWGM.shared.curMenuController != null ? SWGM.shared.curMenuController.tweenDuration : tweenDuration;
				popIn ();
		}

		void OnDestroy ()
		{
				// Stops any running slide tween so it does not keep acting on a destroyed
				// transform.
				Go.killAllTweensWithTarget (gameObject.transform);
		}
	
		public void popIn ()
		{
				// The delay equals the duration, so with 0.5 the window starts moving at 0.5
				// seconds and arrives at 1.0 seconds.
				Go.to (gameObject.transform, tweenDuration, new GoTweenConfig ()
					.setDelay (tweenDuration)
					.setEaseType (GoEaseType.QuadOut)
					.vector3Prop ("localPosition", offsetIn));
		}
	
		public void popOut ()
		{
				Go.to (gameObject.transform, tweenDuration,
					new GoTweenConfig ()
					.setEaseType (GoEaseType.QuadIn)
					.vector3Prop ("localPosition", offsetOut)
					.onComplete (delegate(AbstractGoTween a) {
										// The window is destroyed only after the slide-out
										// finishes.
										destroySelf ();
								}));
		}

		void destroySelf ()
		{
				DestroyObject (gameObject);
		}

		private void buttonSoundPressed ()
		{
				SWGM.shared.optionsSound = !SWGM.shared.optionsSound;
				if (SWGM.shared.optionsSound) {
						// Sound on or off maps to a master volume of exactly 1 or 0.
						MasterAudio.MasterVolumeLevel = 1f;
				} else {
						MasterAudio.MasterVolumeLevel = 0f;
				}
				SWGM.shared.SaveOptions ();
		}

		private void buttonMusicPressed ()
		{
				SWGM.shared.optionsMusic = !SWGM.shared.optionsMusic;
				if (SWGM.shared.optionsMusic) {
						MasterAudio.PlaylistMasterVolume = 1f;
						// Turning music back on starts the title playlist again instead of
						// resuming an earlier one.
						MasterAudio.StartPlaylist ("musicTitle");
				} else {
						MasterAudio.PlaylistMasterVolume = 0f;
						MasterAudio.StopAllPlaylists ();
				}
				SWGM.shared.SaveOptions ();
		}

		private void buttonChatPressed ()
		{
				SWGM.shared.optionsChat = !SWGM.shared.optionsChat;
				SWGM.shared.SaveOptions ();
		}

		void buttonShare ()
		{
				SWFlurryHelper.LogEvent ("options.share");
				// Each localized text falls back to the given English default when the key is
				// missing, and the download URL is added on its own line.
				string shareText = Lang.GetText (SWGM.shared.defaultLocDict, "share_body", "Play Fleet Battle!") + "\n" + SWProjectSettings.shareDownloadURL;
				ShareHelper share = new ShareHelper ();
				share.ShareText (shareText, Lang.GetText (SWGM.shared.defaultLocDict, "share_subject", "Fleet Battle is great!"), Lang.GetText (SWGM.shared.defaultLocDict, "share_window_title", "Tell your friends about Fleet Battle!"));
		}

		void buttonMoreGames ()
		{
				SWFlurryHelper.LogEvent ("options.moregameslink");
				Application.OpenURL (SWProjectSettings.moreGamesURL);
		}

		void buttonFacebook ()
		{
				SWFlurryHelper.LogEvent ("options.facebook");
				Application.OpenURL (SWProjectSettings.urlFacebook);
		}

		void buttonTwitter ()
		{
				SWFlurryHelper.LogEvent ("options.twitter");
				Application.OpenURL (SWProjectSettings.urlTwitter);
		}

		private void buttonRestorePurchases ()
		{
				UniBillWrapper.current.RestorePurchases ();
		}
}
