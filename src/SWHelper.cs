/*
 * Static helpers for localized text with placeholder substitution, for coercing loosely typed
 * values into int, bool, float, long or string, and for display formatting and a screen-shape
 * test. Each Safe*Cast method returns a default for null, then checks the exact runtime type in
 * turn and converts that type its own way. Any other type is logged as an error before a direct
 * cast is tried.
 */
using UnityEngine;
using System;
using System.Collections;

public class SWHelper {

    public static string GetLocalizedString (string sourceString) {
        // Passing a null table means the text is only looked up, with no placeholder substitution.
        return GetLocalizedPlaceholderExchangedString(sourceString, null);
    }

    public static string GetLocalizedPlaceholderExchangedString(string sourceString, Hashtable htPlaceholder) {
        if (sourceString != null) {

            // The source string is both the lookup key and the third argument to the lookup.
            string localizedString = Lang.GetText (SWGM.shared.defaultLocDict, sourceString, sourceString);

            // Check for price tag
            if (htPlaceholder != null) {
                foreach (string key in htPlaceholder.Keys) {
                    // The value stored under "$price$" is a product id, and the placeholder
                    // becomes that product's localized price, or "<NA>" if it has none. When no
                    // UniBillWrapper is current, the placeholder is left in the text.
                    if (key.Equals ("$price$")) {
                        if (UniBillWrapper.current != null) {
                            PurchasableItem pItem = UniBillWrapper.current.GetConsumablePurchasableItem ((string)htPlaceholder [key]);
                            if (pItem.localizedPriceString != null) {
                                localizedString = localizedString.Replace (key, pItem.localizedPriceString);
                            } else {
                                localizedString = localizedString.Replace (key, "<NA>");
                            }
                        }
                    } else {
                        // Other keys are replaced literally, so a table entry "{n}" → "5" turns
                        // "Win {n}" into "Win 5".
                        localizedString = localizedString.Replace(key, (string)htPlaceholder [key]);
                    }
                }
            }
            return localizedString;
        }
        return null;
    }

    public static string escapeURL(string url)
    {
        // EscapeURL writes spaces as "+", and a literal plus is already encoded as %2B, so this
        // turns only spaces into %20. For example, "a b" becomes "a%20b".
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

    /// <summary>
    /// long and double truncate toward zero, but float is floored: -1.5 as a double gives -1, while
    /// -1.5f gives -2. int.Parse throws on text that is not a whole number.
    /// </summary>
    public static int SafeIntCast(object value) {
        if(value == null) return 0;
        if (value.GetType () == typeof(long)) {
            return(int)((long)value);
        } else if (value.GetType () == typeof(double)) {
            return (int)((double)value);
        } else if (value.GetType () == typeof(float)) {
            return Mathf.FloorToInt((float)value);
        } else if (value.GetType () == typeof(string)) {
            return int.Parse((string)value);
        } else if (value.GetType () == typeof(bool)) {
            // true maps to 1 and false to 0.
            return (bool)value?1:0;
        } else if (value.GetType () == typeof(int)) {
            return (int)value;
        } else {
            Debug.LogError("SafeIntCast->Type: "+value.GetType()+" not defined! "+value);
            return (int)value;
        }
    }

    public static bool SafeBoolCast(object value) {
        if (value == null)
            return false;
        if (value.GetType () == typeof(bool)) {
            return(bool)value;
        } else if (value.GetType () == typeof(double)) {
            // Numbers count as true only when above zero, so 0 and negatives give false. Strings
            // must parse as "true" or "false".
            return(double)value > 0;
        } else if (value.GetType () == typeof(float)) {
            return(float)value > 0;
        } else if (value.GetType () == typeof(string)) {
            return bool.Parse((string)value);
        } else if (value.GetType () == typeof(int)) {
            return(int)value > 0;
        } else {
            Debug.LogError("SafeBoolCast->Type: "+value.GetType()+" not defined! "+value);
            return(bool)value;
        }
    }

    public static float SafeFloatCast(object value) {
        if (value == null)
            return 0f;
        if (value.GetType () == typeof(long)) {
            return(float)((long)value);
        } else if (value.GetType () == typeof(double)) {
            return(float)((double)value);
        } else if (value.GetType () == typeof(int)) {
            return(float)((int)value);
        } else if (value.GetType () == typeof(string)) {
            return float.Parse((string)value);
        } else if (value.GetType () == typeof(float)) {
            return(float)value;
        } else {
            Debug.LogError("SafeFloatCast->Type: "+value.GetType()+" not defined! "+value);
            return(float)value;
        }
    }

    public static long SafeLongCast(object value) {
        if (value == null)
            return 0;
        if (value.GetType () == typeof(long)) {
            return(long)value;
        } else if (value.GetType () == typeof(double)) {
            return(long)((double)value);
        } else if (value.GetType () == typeof(int)) {
            // The int widens to long without loss.
            return(int)value;
        } else if (value.GetType () == typeof(string)) {
            return long.Parse((string)value);
        } else if (value.GetType () == typeof(long)) {
            return(long)value;
        } else {
            Debug.LogError("SafeLongCast->Type: "+value.GetType()+" not defined! "+value);
            return(long)value;
        }
    }

    public static string SafeStringCast(object value) {
        if (value == null)
            return null;
        if (value.GetType () == typeof(long)) {
            // All numbers are formatted through float, so 3L gives "3" and 2.5 gives "2.5".
            return string.Empty + (float)((long)value);
        } else if (value.GetType () == typeof(double)) {
            return string.Empty + (float)((double)value);
        } else if (value.GetType () == typeof(int)) {
            return string.Empty + (float)((int)value);
        } else if (value.GetType () == typeof(string)) {
            return(string)value;
        } else {
            Debug.LogError("SafeStringCast->Type: "+value.GetType()+" not defined! "+value);
            return(string)value;
        }
    }

    public static string WinRateFormat(float value) {
        // A negative value is shown as "-". Otherwise one decimal is kept: 52.34 gives "52.3%".
        return value < 0f ? "-" : value.ToString ("F1")+"%";
    }

    public static bool IsLowerOrEqualIpadDisplayRatio {
        // The result is true at 4:3 (1024/768 ≈ 1.333) and in any landscape shape, and false for a
        // 16:9 portrait screen (≈ 1.78).
        get { return (float)Screen.height / (float)Screen.width <= 1.34f; }
    }

}
