// Stand-in for the AdMob Unity plug-in's banner gravity enum (its C# part src/AdMobPlugin.cs is in
// src/): written from the calls in src/. The value is passed as an int to the Java side, which places
// the banner with it, so the numbers are Android's android.view.Gravity constants.
public enum AdMobGravity
{
	TOP = 48,
	CENTER = 17
}
