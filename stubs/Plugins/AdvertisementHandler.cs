// Stand-in for the ad plug-in: it shows no ad, it only keeps whether ads were created, are
// disabled and would be on screen.
public static class AdvertisementHandler
{
	public enum AdvSize { BANNER }
	public enum AdvOrientation { HORIZONTAL }
	public enum Position { TOP }
	public enum AnimationInType { FADE_IN }
	public enum AnimationOutType { FADE_OUT }
	public enum LevelOfDebug { LOW }

	public static bool AdsDisabled;
	internal static bool Created;
	internal static bool Shown;

	public static void Instantiate(string publisherId, AdvSize size, AdvOrientation orientation, Position horizontal, Position vertical,
	                               bool testMode, AnimationInType animationIn, AnimationOutType animationOut, LevelOfDebug levelOfDebug)
	{
		Created = true;
	}

	public static void EnableAds()
	{
		ShowAds();
	}

	public static void DisableAds()
	{
		AdsDisabled = true;
		Shown = false;
	}

	public static void ShowAds()
	{
		Shown = Created && !AdsDisabled;
	}

	public static void HideAds()
	{
		Shown = false;
	}
}
