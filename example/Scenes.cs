/*
 * Registers the builders for the Launch and HomePage scenes and three popup prefabs with Host by
 * name, and those builders assemble each scene or prefab from new GameObjects and components.
 * Program.Main loads "Launch" through this registry. The HomePage builder creates the object
 * tagged "Canvas", which popups, block layers and Program's screen watcher look up by that tag.
 * The buttons and texts built here are wired straight into the page and popup fields.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

/// <summary>
/// What the Unity editor would hold for the start: the Launch and HomePage scenes and the prefabs the
/// home page opens, built through the engine stand-in.
/// </summary>
public static class Scenes
{
	public static void Register ()
	{
		// The name must match Program.Main's Host.LoadScene call.
		Host.RegisterScene ("Launch", BuildLaunch);
		Host.RegisterScene ("HomePage", BuildHomePage);
		// Both confirm prefabs come from one builder and differ only in name and info font size
		// (40 against 36); the lambdas only run when Host invokes them.
		Host.RegisterPrefab ("ConfirmPopUp", () => BuildConfirm ("ConfirmPopUp", 40));
		Host.RegisterPrefab ("ConfirmPopUp2", () => BuildConfirm ("ConfirmPopUp2", 36));
		Host.RegisterPrefab ("RateUsPopUp", BuildRateUs);
	}

	static void BuildLaunch ()
	{
		// AddComponent returns the component, so the fields below are filled only after the
		// component is attached.
		LaunchPageManager launch = new GameObject ("LaunchPageManager").AddComponent<LaunchPageManager> ();
		launch.ios_full_version = "com.example.kidsgame.full_version";
		launch.ios_all_content = "com.example.kidsgame.all_content";
		launch.ios_all_level = "com.example.kidsgame.all_level";
		launch.ios_no_ads = "com.example.kidsgame.no_ads";
		launch.bgVolume = 0.6f;
		// The link is static on UnlockManager, so it is set here and not on the launch object.
		UnlockManager.downloadLink = "https://www.example.com/kidsgame/download.html";
	}

	static void BuildHomePage ()
	{
		GameObject canvas = new GameObject ("Canvas", typeof(RectTransform));
		// BasePopUp.Show, BlockLayer.Show and Program.WatchCanvas all find this object by the tag;
		// each HomePage build makes a new canvas, which WatchCanvas takes as a new baseline.
		canvas.tag = "Canvas";

		HomePageManager page = new GameObject ("HomePageManager").AddComponent<HomePageManager> ();
		page.androidPrivacyUrl = "https://www.example.com/kidsgame/privacy.html";
		// With a null parent the skeleton sits at the scene root, outside the canvas.
		page.skAnimation = Skeleton ("StartPage", null, "starpage", 6.667f, "starpagestandby", 4f);

		page.btnPrivacy = HomeButton (canvas, "BtnPrivacy", -860, 440);
		page.btnRateUs = HomeButton (canvas, "BtnRateUs", -860, -440);
		page.btnStore = HomeButton (canvas, "BtnStore", 860, 440);
		page.btnMore = HomeButton (canvas, "BtnMore", 860, -440);
		page.btnReset = HomeButton (canvas, "BtnReset", 720, 440);
		page.btnPlay = HomeButton (canvas, "BtnPlay", 0, -300);
		new GameObject ("Particle").AddComponent<ParticleSystem> ().transform.SetParent (page.btnPlay.transform, false);
		// Only Play, Reset, RateUs and Privacy get click listeners here; Store and More get none
		// in this builder.
		page.btnPlay.GetComponent<Button> ().onClick.AddListener (page.OnClickPlay);
		page.btnReset.GetComponent<Button> ().onClick.AddListener (page.OnClickReset);
		page.btnRateUs.GetComponent<Button> ().onClick.AddListener (page.OnClickRateus);
		page.btnPrivacy.GetComponent<Button> ().onClick.AddListener (page.OnClickPrivacy);

		// The logo waits above the screen, hidden, until the intro drops it in.
		GameObject logo = new GameObject ("Logo", typeof(RectTransform));
		logo.transform.SetParent (canvas.transform, false);
		((RectTransform)logo.transform).anchoredPosition = new Vector2 (0, 700);
		logo.AddComponent<RawImage> ();
		logo.AddComponent<LogoController> ();
		page.logo = logo;
		page.LogoSkAnimation = Skeleton ("LogoAnimation", logo.transform, "star", 5.667f, "standby", 3f);
		page.logoParticle = Particle ("LogoParticle", logo.transform);
		page.logoParticle2 = Particle ("LogoParticle2", logo.transform);
		// This is deactivated last, after the skeleton and both particles are parented, so they
		// are hidden along with the logo.
		logo.SetActive (false);
	}

	/// <summary>
	/// Puts the button under the canvas and returns its RawImage, which is what the page fields
	/// hold; the Button and UIEffect are reached from that object.
	/// </summary>
	static RawImage HomeButton (GameObject canvas, string name, float x, float y)
	{
		GameObject go = new GameObject (name, typeof(RectTransform));
		// Passing false keeps the local values, so the anchored offset below is measured in the
		// canvas.
		go.transform.SetParent (canvas.transform, false);
		((RectTransform)go.transform).anchoredPosition = new Vector2 (x, y);
		RawImage image = go.AddComponent<RawImage> ();
		go.AddComponent<Button> ();
		go.AddComponent<UIEffect> ().autoShow = false;
		return image;
	}

	/// <summary>
	/// Builds SkeletonData holding two animations, the clip first and then the loop clip, each with
	/// its given length.
	/// </summary>
	static SkeletonAnimation Skeleton (string name, Transform parent, string clip, float length, string loopClip, float loopLength)
	{
		GameObject go = new GameObject (name);
		if (parent != null)
			go.transform.SetParent (parent, false);
		Spine.SkeletonData data = new Spine.SkeletonData ();
		data.name = name;
		data.animations.Add (new Spine.Animation (clip, length));
		data.animations.Add (new Spine.Animation (loopClip, loopLength));
		SkeletonAnimation skeleton = go.AddComponent<SkeletonAnimation> ();
		skeleton.Initialize (data);
		return skeleton;
	}

	static ParticleSystem Particle (string name, Transform parent)
	{
		GameObject go = new GameObject (name);
		go.transform.SetParent (parent, false);
		return go.AddComponent<ParticleSystem> ();
	}

	/// <summary>
	/// Returns the root that holds the controller; Info, Yes and No are children, and no click
	/// listeners are added here, unlike the rate popup.
	/// </summary>
	static GameObject BuildConfirm (string name, int fontSize)
	{
		GameObject root = new GameObject (name, typeof(RectTransform));
		ConfirmPopUpController dialog = root.AddComponent<ConfirmPopUpController> ();
		GameObject info = new GameObject ("Info", typeof(RectTransform));
		info.transform.SetParent (root.transform, false);
		dialog.txtInfo = info.AddComponent<Text> ();
		dialog.txtInfo.fontSize = fontSize;
		dialog.yes = PopupButton (root, "Yes", -150);
		dialog.no = PopupButton (root, "No", 150);
		return root;
	}

	static GameObject BuildRateUs ()
	{
		GameObject root = new GameObject ("RateUsPopUp", typeof(RectTransform));
		RateUsPopUp popup = root.AddComponent<RateUsPopUp> ();
		// Rate calls the popup's OnClickRate and Close calls its Close.
		PopupButton (root, "Rate", -150).onClick.AddListener (popup.OnClickRate);
		PopupButton (root, "Close", 150).onClick.AddListener (popup.Close);
		return root;
	}

	/// <summary>
	/// Puts an Image and a Button at (x, -120) under root and returns the Button so the caller can
	/// wire it.
	/// </summary>
	static Button PopupButton (GameObject root, string name, float x)
	{
		GameObject go = new GameObject (name, typeof(RectTransform));
		go.transform.SetParent (root.transform, false);
		((RectTransform)go.transform).anchoredPosition = new Vector2 (x, -120);
		go.AddComponent<Image> ();
		return go.AddComponent<Button> ();
	}
}
