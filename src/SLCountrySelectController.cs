/*
 * Builds a scrollable list of country flag buttons when the panel wakes, sorted by localized
 * country name, each cloned from a template and named after its country key. Pressing one passes
 * that key to the profile controller, if a "Profile" object was found, and destroys the panel,
 * which then re-enables the profile's flag button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/*
 * Manages the country flag selection.
 */
public class SLCountrySelectController : MonoBehaviour
{
	public tk2dUIScrollableArea scrollableArea;
	public GameObject templateButton;

    private ProfileController profileController;

    void Awake()
    {
        GameObject po = GameObject.Find("Profile");
        if (po)
            profileController = po.GetComponent<ProfileController>();
		
		// Kept so the content length can be taken as the total distance the buttons were stacked
		// downward.
		float firstYPos = templateButton.transform.localPosition.y;
		float yPos = firstYPos;
		ArrayList sortedList = new ArrayList(SWGM.shared.listCountries);
		sortedList.Sort (new CountryNameCompare());
		foreach (string country in sortedList) {
			GameObject button = Instantiate (templateButton.gameObject);
			button.name = "ButtonItem";
			button.transform.parent = templateButton.transform.parent;
			button.transform.localPosition = new Vector3 (templateButton.transform.localPosition.x, yPos, templateButton.transform.localPosition.z);
			button.transform.localRotation = templateButton.transform.localRotation;
			button.transform.localScale = templateButton.transform.localScale;
			// This name is the country key that listButtonPressed reads back and passes on.
			button.name = country;

			GameObject icon = button.transform.FindChild ("ButtonGraphic").gameObject;
            tk2dSprite tsprite = icon.GetComponent<tk2dSprite>();
            tsprite.SetSprite(country);
            Text t = icon.transform.GetComponentInChildren<Text>();
            t.text = Lang.GetText(SWGM.shared.defaultLocDict, country, country);
			// Each button sits 1.2 times its collider height below the previous one.
			yPos -= button.transform.GetComponent<Collider> ().bounds.size.y*1.2f;
		}

		// Set content length so drag and scroll can be executed.
		scrollableArea.ContentLength = Mathf.Abs (yPos - firstYPos);

		// Hidden only after cloning, so the clones keep their active state while the template
		// itself is not shown.
		templateButton.SetActive(false);
	}// End of Awake()

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    void buttonClose()
    {
        DestroyObject(this.gameObject);
    }

  	void listButtonPressed (tk2dUIItem sender) {
		
	    string flag = sender.name;
	    if (profileController != null) {
            profileController.SetButtonFlag(flag);
	    }

		DestroyObject (this.gameObject);
	}

    void OnDestroy()
    {
        // Runs after both closing and choosing, since both paths destroy this object.
        if(profileController != null)
        profileController.buttonFlag.enabled = true;
    }

    class CountryNameCompare: IComparer {
		// Compares the localized country names.
		public int Compare(System.Object x, System.Object y)
		{
			// The order follows the localized names rather than the raw keys.
			return SWHelper.GetLocalizedString((string)x).CompareTo(SWHelper.GetLocalizedString((string)y));
		}
	}
}
