/*
 * Declares an empty class marked obsolete, with no members.
 */
using UnityEngine;  


[System.Obsolete]
public class SWForgeExtension {
}
