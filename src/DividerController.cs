/*
 * Animates a divider banner together with its info text and the chat button. Start caches the
 * resting positions it needs: the text's in-position, an off-screen out-position, the divider's
 * full height and the chat button's position. OnTransitionIn grows and fades in the divider, timed
 * to the "ScrollOpen" clip. When the height tween completes, showTransitionText slides the text
 * and chat button back in over the "ScrollIn" clip. Start must have run before OnTransitionIn,
 * because the tweens target these cached values.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using UnityEngine.UI;
using com.ootii.Messages;

public class DividerController : MonoBehaviour {
    public float tweenDuration = 1.0f;

	public float ipadPositionY = 60;
  
    public Text textInfo;
    public tk2dSlicedSprite bgDivider;

    Vector3 offsetTextIn;
    Vector3 offsetTextOut;

    float divYDimension;
    GameObject chatButton;

	Vector3 chatButtonStartPosition;

    /// <summary>
    /// Runs FindObjectOfType on each access; nothing is cached.
    /// </summary>
    public static DividerController current
    {
        get { return FindObjectOfType<DividerController>(); }
    }

    void Start()
    {		
        offsetTextIn = textInfo.transform.localPosition;

        
		tk2dCamera cam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<tk2dCamera>();
		
		// Half the scaled width puts the text past the right edge. For example, a width of 1024
		// gives x = 512, with the in-position's y and z kept.
		offsetTextOut = new Vector3 (cam.ScaledResolution.x * 0.5f, offsetTextIn.y, offsetTextIn.z);

        // The full height is captured before OnTransitionIn zeroes it, because it is the target of
        // the grow tween.
        divYDimension = bgDivider.dimensions.y;
        
		chatButton = SWGM.shared.msc.chatButton;
		chatButtonStartPosition = chatButton.transform.localPosition;


        
    }


    void OnDestroy()
    {
        Go.killAllTweensWithTarget(bgDivider);
        Go.killAllTweensWithTarget(textInfo);
        Go.killAllTweensWithTarget(textInfo.transform);
        if (chatButton != null)
        {
            Go.killAllTweensWithTarget(chatButton.transform);
        }
    }


    public void OnStartGameLoop()
    {
        if (SWHelper.IsLowerOrEqualIpadDisplayRatio)
        {
			transform.localPosition = new Vector3(transform.localPosition.x, ipadPositionY, transform.localPosition.z);       
			chatButton.transform.localPosition = new Vector3(chatButton.transform.localPosition.x, ipadPositionY, chatButton.transform.localPosition.z);     
			// The stored start position is updated as well, so the slide-in in showTransitionText
			// lands at the iPad height rather than the original one.
			chatButtonStartPosition = new Vector3(chatButtonStartPosition.x, ipadPositionY, chatButtonStartPosition.z);     
		}
        
    }

    public void SetInfoText(string text)
    {
		textInfo.text = text;
    }

    public void OnTransitionIn()
    {
        // x = 100 is where the chat button's slide-in starts; y and z are kept.
        chatButton.transform.localPosition = new Vector3(100, chatButton.transform.localPosition.y, chatButton.transform.localPosition.z);
        AudioSource audioSource = MasterAudio.GrabGroup("ScrollOpen").GetComponentInChildren<AudioSource>();
        // Tween durations follow the clip length so the animation and the sound end together.
        float clipDuration = audioSource.clip.length;
        
		MasterAudio.PlaySound("ScrollOpen");
        
		textInfo.transform.localPosition = offsetTextOut;
	
		// Height is zeroed first so the tween grows the divider from nothing to divYDimension.
		bgDivider.dimensions = new Vector2(bgDivider.dimensions.x, 0);
        
		// showTransitionText runs only after the height tween completes.
		Go.to(bgDivider, clipDuration, new GoTweenConfig().setEaseType(GoEaseType.SineInOut).vector2Prop("dimensions", new Vector2(bgDivider.dimensions.x, divYDimension)).onComplete(delegate(AbstractGoTween obj) { showTransitionText(); }));
        
		bgDivider.color = new Color(1f, 1f, 1f, 0f);
        // The fade takes half the clip length. For example, a 2-second clip gives a 1-second fade
        // while the height grows over 2 seconds.
        Go.to(bgDivider, clipDuration * 0.5f, new GoTweenConfig().setEaseType(GoEaseType.SineInOut).colorProp("color", new Color(1f, 1f, 1f, 1f)));
    }

    void showTransitionText()
    {
        AudioSource audioSource = MasterAudio.GrabGroup("ScrollIn").GetComponentInChildren<AudioSource>();
        float clipDuration = audioSource.clip.length;
        
		MasterAudio.PlaySound("ScrollIn");
       
		// The BackOut ease overshoots slightly before settling at the cached positions.
		Go.to(textInfo.transform, clipDuration,  new GoTweenConfig().setEaseType(GoEaseType.BackOut).vector3Prop("localPosition", offsetTextIn));
		Go.to(chatButton.transform, clipDuration,  new GoTweenConfig().setEaseType(GoEaseType.BackOut).vector3Prop("localPosition", chatButtonStartPosition));
    }
}
