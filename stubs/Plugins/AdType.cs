// Stand-in for the studio's ads plug-in: the kinds of ad the game asks for or hears about.
public enum AdType
{
	SEVEN_CLICKS_FULL,
	AdTypeInterstitial
}
