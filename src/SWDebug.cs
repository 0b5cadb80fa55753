/*
 * Wraps Unity's Debug.Log, LogWarning and LogError so each writes only when
 * SWProjectSettings.showDebugLog is true; otherwise the message is dropped.
 */
using UnityEngine;

public static class SWDebug
{
    public static void Log(string message) {
        if (SWProjectSettings.showDebugLog) {
            Debug.Log(message);
        }
    }

    public static void LogWarning(string message) {
        if (SWProjectSettings.showDebugLog) {
            Debug.LogWarning(message);
        }
    }

    public static void LogError(string message) {
        if (SWProjectSettings.showDebugLog) {
            Debug.LogError(message);
        }
    }
}
