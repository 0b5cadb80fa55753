// Stand-in for Reign (ReignServices): src/AdManager.cs only looks for this component and destroys its object.
using UnityEngine;

public class ReignServices : MonoBehaviour { }
