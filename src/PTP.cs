/*
 * Plain data holder that pairs an integer priority with a 2D position, with no logic.
 */
using UnityEngine.UI;
using UnityEngine;

public class PTP {
	public int priority;
	public Vector2 position;
}
