using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class SWMoreGamesController : MonoBehaviour {

	private static SWMoreGamesController _instance = null;
	public static SWMoreGamesController Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = FindObjectOfType<SWMoreGamesController>();
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// The transform of the front end object
	/// </summary>
	public Transform tfInterface;
	
	/// <summary>
	/// The camera anchor of the front end object
	/// </summary>
	private tk2dCameraAnchor				camAnchor;

	public float delayShow;
	public float delayHide;

	/// <summary>
	/// The list of all game entries items (instances of SWGameEntry class)
	/// </summary>
	private ArrayList entries;

	/// <summary>
	/// The current entry.
	/// </summary>
	private SWGameEntry currentEntry;
	
	/// <summary>
	/// This is used as base object for game entries, will be duplicated for provided entries on server JSON
	/// </summary>
	public SWGameEntry baseEntry;

	/// <summary>
	/// The share pop up controller.
	/// </summary>
	public SWSharePopUpController SharePopUp;
	private bool isReady = false;

	/// <summary>
	/// The URL of the share page, comes with share JSON part, or use fallback app store url
	/// </summary>
	public string urlShare = null;

	/// <summary>
	/// The parent on which to place the share pop up.
	/// </summary>
	public string popParentName = "AnchorCenter";

	private UnityEngine.WWW www;

	/// <summary>
	/// Returns the download path where icon files are memorized.
	/// </summary>
	/// <value>The download path.</value>
	static public string downloadPath 
	{
		get {
			if (string.IsNullOrEmpty(Application.persistentDataPath)) return "/storage/sdcard0/Android/data/" + Application.bundleIdentifier + "/files";
			return Application.persistentDataPath;
		}
	}

	/// <summary>
	/// Gets the cache path.
	/// </summary>
	/// <returns>The cache path.</returns>
	/// <param name="filename">Filename.</param>
	static public string GetCachePath (string filename) { return downloadPath + "/" + filename; }

	/// <summary>
	/// Determines whether share pop up is showing.
	/// </summary>
	/// <returns><c>true</c> if this instance is pop up is showing; otherwise, <c>false</c>.</returns>
	static public bool popUpIsShowing {
		get {
			if (Instance != null && Instance.SharePopUp != null) { 
				return Instance.SharePopUp.gameObject.activeSelf;
			}
			return false;
		}
	}
	
	/// <summary>
	/// The count of times to wait before displaying share pop up.
	/// </summary>
	public int popUpDisplayCount = 5;

	private System.Action callbackOnHideSharePopUp = null;

	/// <summary>
	/// Gets a value indicating whether this share pop up is shown or not.
	/// </summary>
	/// <returns><c>true</c> if this instance is show share pop up; otherwise, <c>false</c>.</returns>
	static public bool IsShowSharePopUp(System.Action callbackOnHidePopUp = null)
	{
		if (Instance != null) {
			return Instance.OnShowSharePopUp(callbackOnHidePopUp);
		}
		return false;
	}

	public bool OnShowSharePopUp(System.Action callbackOnHidePopUp = null){

		if (SharePopUp == null || !isReady || popUpDisplayCount < 0) { return false;}

		callbackOnHideSharePopUp = callbackOnHidePopUp;
		int stepCount		= PlayerPrefs.GetInt ("SWMGpucnt", 0);
		stepCount++;
		
		bool displayPopUp = false;
		
		if (stepCount >= popUpDisplayCount) {
			stepCount = 0;

			if(urlShare != null) {
				SharePopUp.shareURL = urlShare;
			}
			SharePopUp.Show();
			displayPopUp = true;
		}
		PlayerPrefs.SetInt ("SWMGpucnt", stepCount);
		PlayerPrefs.Save ();
		return displayPopUp;
	}

	void Awake()
	{
		baseEntry.gameObject.SetActive (false);
		// There should only be one instance of the singleton.
		if(_instance == null)
		{
			// Singleton started.
			_instance = this;
		}
		else if(_instance != this)
		{
			Debug.LogWarning("Destroy redundant SWMG Controller");
			Destroy(gameObject);
			return;
		}

		// Do not destroy on scene change.
		DontDestroyOnLoad(this);

		if (camAnchor == null) {
			tk2dCamera camFrontEnd	= GameObject.FindObjectOfType<tk2dCamera>();
			camAnchor 				= GetComponent<tk2dCameraAnchor>();
			if(camAnchor != null) {
				camAnchor.AnchorCamera		= camFrontEnd.ScreenCamera;
			}
		}
		anchorOffset 				= camAnchor.AnchorOffsetPixels;
		offscreenPosition 			= new Vector3(-anchorOffset.x*2f, -anchorOffset.y*2f, 0f);
		tfInterface.localPosition 	= offscreenPosition;
					
		entries = new ArrayList (GetComponentsInChildren<SWGameEntry> ());
	}

	public void Init()
	{
		GameObject goParent = GameObject.Find (popParentName);
		if (goParent != null) {
			SWSharePopUpController[] popUpControllers = goParent.transform.GetComponentsInChildren<SWSharePopUpController>(true);
			if(popUpControllers.Length > 0) {
				SharePopUp = popUpControllers[0];
			}
			if(SharePopUp != null)
				SharePopUp.gameObject.SetActive(false);
		} else {
			SWDebug.LogError("No game object found with name:"+popParentName);
		}

		tk2dCamera camFrontEnd	= GameObject.FindObjectOfType<tk2dCamera>();
		if (camFrontEnd != null && camAnchor != null) {
			camAnchor.AnchorCamera = camFrontEnd.ScreenCamera;
		}
	}
	
	private Vector2 anchorOffset = Vector2.zero;

	/// <summary>
	/// The off screen position used as base transform for tween
	/// </summary>
	private Vector3 offscreenPosition = Vector3.zero;
	
	// Use this for initialization
	void Start () {
		if (string.IsNullOrEmpty (SWProjectSettings.swmg_dataUrl)) {
			Debug.LogError ("SWGM Data URL is missing!");
			return;
		}
		StartCoroutine(GetServerData());
	}

	IEnumerator GetServerData()
	{
		www = new WWW(SWProjectSettings.swmg_dataUrl);
		
		yield return www;
		
		System.Collections.ArrayList newList = new System.Collections.ArrayList();
		
		if (string.IsNullOrEmpty(www.error)) {
			
			Dictionary<string, object> dict = (Dictionary<string, object>) PrinoroMiniJSON.Json.Deserialize(www.text);
			if(dict != null && dict.ContainsKey("share")) {
				Dictionary<string, object> dictShare = (Dictionary<string, object>) dict["share"];
				if(dictShare.ContainsKey("url") && dictShare.ContainsKey("cnt")){
					urlShare = (string)dictShare["url"];
					popUpDisplayCount = SWHelper.SafeIntCast(dictShare["cnt"]);
				}
			}
			if(dict != null && dict.ContainsKey("games")) {
				List<object> games = (List<object>) dict["games"];
				foreach (object game in games) {
					Dictionary<string, object> dictGame = (Dictionary<string, object>)game;
					if(dictGame.ContainsKey("identifier") && dictGame.ContainsKey("icon")){
						string identifier		= (string)dictGame["identifier"];
						string icon				= (string)dictGame["icon"];

						bool isCached			= false;
						string iconPath			= GetCachePath(Path.GetFileName(icon));
						string fileIconPath 	= "file://" + iconPath;
						if(File.Exists(iconPath)) {
							isCached = true;
						}

						Texture tex				= null;
						www.Dispose();
						www = new WWW (isCached ? fileIconPath : icon);
						yield return www;
						tex	= www.texture;
						// A failed download still yields a placeholder texture; it is neither shown nor cached.
						if(tex != null && string.IsNullOrEmpty(www.error)) {
							
							if(!isCached) {
								SWDebug.Log("Icon Path:"+iconPath);
								File.WriteAllBytes(iconPath, www.bytes);
							}

							SWGameEntry entry		= Instantiate(baseEntry);
							entry.transform.parent	= tfInterface;
							entry.transform.localPosition = Vector3.zero;
							string[] splitString	= icon.Split('/');
							entry.name				= splitString[splitString.Length-1].Replace("icon", string.Empty).Replace(".png", string.Empty);

							// destroy all predefined (that should be none) sprites in prefab
							tk2dSprite[] sprites	= entry.transform.GetComponentsInChildren<tk2dSprite>(true);
							if(sprites != null) {
								foreach(tk2dSprite sprite in sprites) {
									Destroy(sprite.gameObject);
								}
							}					
							float scale				= 13; // game entry may have there own scale value
							if(dictGame.ContainsKey("scale")) {
								object objScale = dictGame["scale"];
								if(objScale.GetType() == typeof(System.Int64)) 
									scale = (System.Int64)objScale;
								else if(objScale.GetType() == typeof(System.Double)) 
									scale = (float)(double)objScale;
							}

							// creating new sprite
							GameObject go = tk2dBaseSprite.CreateFromTexture<tk2dSprite>(tex, tk2dSpriteCollectionSize.Explicit(10f, 640f), new Rect(0f,0f,tex.width,tex.height), new Vector2(tex.width*0.5f,tex.height*0.5f));
							go.transform.parent = entry.transform;
							go.transform.localScale	= Vector3.one;
							go.transform.localPosition	= new Vector3(0,0,-0.1f);
							// create and set sprite attributes
							tk2dSprite newSprite		= go.GetComponent<tk2dSprite>();

							// calculate and set sprite attributes (scale etc)
							newSprite.Collection.transform.parent = transform;
							newSprite.scale				= new Vector3(scale, scale, 1f);

							// passing new entry values
							#if UNITY_ANDROID
							if(SWProjectSettings.androidVersion == AndroidVersion.Amazon)
							   entry.amazonBundleIdentifier = identifier;
							else
								entry.googleBundleIdentifier = identifier;
							#endif
							newList.Add(entry);
							entry.gameObject.SetActive(false);
						}
					}
				}
			}		

			// clean up WWW!
			if (www != null) {
				www.Dispose();
				www = null;
			}

			// check if new game entries are delivered
			if (newList.Count > 0) {

				// destroy all predefined game entries that could be present in current game
				foreach (SWGameEntry entry in entries) {
					Destroy(entry.gameObject);
				}
				// set new game entries based on data from JSON
				entries = newList; 

				// set viable and current displayed entry
				if(currentEntryIndex >= entries.Count) { 
					currentEntryIndex = 0;
				}
				ChangeEntry();

			}
		} else {
			Debug.Log ("Error:" + www.error);
			www.Dispose();
			www = null;
		}
		isReady = true;
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Show this instance.
	/// </summary>
	static public void Show()
	{
		Instance.show ();
	}

	/// <summary>
	/// show the instance, triggered by external static call
	/// </summary>
	void show()
	{
		ChangeEntry ();
		Go.killAllTweensWithTarget (tfInterface);
		Go.to (tfInterface, 1f, new GoTweenConfig ().setDelay (delayShow).vector3Prop ("localPosition", Vector3.zero).setEaseType (GoEaseType.SineOut));
	}
	
	/// <summary>
	/// Hide this instance.
	/// </summary>
	static public void Hide()
	{
		Instance.hide ();
	}

	/// <summary>
	/// hide the instance, triggered by external static call
	/// </summary>
	void hide()
	{
		Go.killAllTweensWithTarget (tfInterface);
		Go.to (tfInterface, 1f, new GoTweenConfig ().setDelay (delayHide).vector3Prop ("localPosition", offscreenPosition).setEaseType (GoEaseType.SineIn));
	}

	/// <summary>
	/// Changes the entry to next found on list, memorizes current entry index for next call
	/// </summary>
	void ChangeEntry()
	{
		int index = 0;
		SWDebug.Log ("Change Entry");
		foreach (SWGameEntry entry in entries) {
			if(index == currentEntryIndex) {
				entry.gameObject.SetActive(true);
				currentEntry = entry;
			} else {
				entry.gameObject.SetActive(false);
			}
			index++;
		}
		currentEntryIndex++;
		
		if (currentEntryIndex >= entries.Count) {
			currentEntryIndex = 0;
		}
		// Save current game index
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// Gets the current entry index.
	/// </summary>
	/// <value>The current entry index.</value>
	private int currentEntryIndex {
		get{
			if(PlayerPrefs.HasKey("_swMoreGamesControllerIndex")) {
				return PlayerPrefs.GetInt("_swMoreGamesControllerIndex");
			}
			return 0;
		}
		set{
			PlayerPrefs.SetInt("_swMoreGamesControllerIndex", value);
		}
	}

	/// <summary>
	/// Callback for interface link touches, changes interface if current bundle is not available (user with out app)
	/// </summary>
	void InterfaceTouched()
	{
		if (currentEntry != null) {
			currentEntry.OpenStoreLink ();
		} else {
			Debug.LogError("No current entry present");
		}
	}

	/// <summary>
	/// Callback from share pop up animation
	/// </summary>
	public void OnSharePopUpDisappears()
	{
		if (callbackOnHideSharePopUp != null) {
			callbackOnHideSharePopUp();
		}
	}



}
