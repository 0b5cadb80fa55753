/*
 * Picks the tk2d asset platform from the screen's current width when the component wakes. It also
 * offers a language setup that keeps the OS language if it is one of the listed codes and
 * otherwise falls back to English.
 */
using UnityEngine;

public class FirstOfAllLoadedScript : MonoBehaviour
{
    private void Awake()
    {
        // Widths of 800 or more use "4x" (for example 1080). Widths from 321 to 799 use "2x" (for
        // example 640). At 320 or less, CurrentPlatform is left as it was.
        if (UnityEngine.Screen.currentResolution.width >= 800)
        {
            tk2dSystem.CurrentPlatform = "4x";
        }
        else if (UnityEngine.Screen.currentResolution.width > 320)
        {
            tk2dSystem.CurrentPlatform = "2x";
        }
        SWDebug.Log("ResolutionWidth:" + UnityEngine.Screen.currentResolution.width + " Set Platform:" + tk2dSystem.CurrentPlatform);
    }

    // Use this for initialization
    void Start()
    {
    }

    public void SelectLanguage()
    {
        Lang.selectedLanguage = Lang.GetOSLanguageCode();
        switch (Lang.selectedLanguage)
        {
            case Lang.LanguageCode.DE:
            case Lang.LanguageCode.EN:
            case Lang.LanguageCode.ES:
            case Lang.LanguageCode.IT:
            case Lang.LanguageCode.JA:
            case Lang.LanguageCode.PL:
            case Lang.LanguageCode.PT:
            case Lang.LanguageCode.AR:
            case Lang.LanguageCode.FR:
            case Lang.LanguageCode.HI:
            case Lang.LanguageCode.KO:
            case Lang.LanguageCode.RU:
            case Lang.LanguageCode.SK:
            case Lang.LanguageCode.UK:
            case Lang.LanguageCode.ZH:
                break;
            default:
                SWDebug.Log("Switch To Default Language: English");
                Lang.selectedLanguage = Lang.LanguageCode.EN;
                break;
        }

        // This flag is set in every case, including after the English fallback.
        SWGM.shared.hasSelectedLanguage = true;
    }

    // Update is called once per frame
    void Update()
    {
    }
}
