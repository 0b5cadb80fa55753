/*
 * Plain data holder for a width, a height, a grid offset and a list of 2D points, with no logic of
 * its own.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class AIShipPattern {
	public float width;
	public float height;
	public Vector2 offsetGrid;
	public List<Vector2> listPatterns;
}
