/*
 * Drives the example from its launch scene through simulated time and input, then checks what the
 * engine printed and the state of the objects it built. Launch registers the scenes and loads
 * Launch; Home also waits 15 s, past the intro, and returns the page's HomePageManager. Host.Wait
 * advances the clock, Host.Click and Host.Key feed input, and assertions read Host.Lines
 * ("[audio]", "[scene]", "[ads]", "[open]", "[quit]"), so each check depends on how far the clock
 * has run. Most tests end with NoErrors, failing on any "[error]" line.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The launch and the home page, run from the example's own scenes (Scenes.Register) as the program starts.
public class HomeTests : GameTest
{
	static void Launch ()
	{
		// Scenes are registered before the load so that the Launch scene has a builder to run.
		Scenes.Register ();
		Host.LoadScene ("Launch");
	}

	// Launch, loading and the whole intro, up to the Play button enabled.
	static HomePageManager Home ()
	{
		Launch ();
		// The intro test finds Play enabled 2.3 + 0.3 + 7 + 4 + 1.3 = 14.9 s after launch, so 15 s
		// lands just past it.
		Host.Wait (15f);
		return UnityEngine.Object.FindObjectOfType<HomePageManager> ();
	}

	static int Count (string line)
	{
		return Host.Lines.Count (l => l == line);
	}

	[Fact]
	public void LaunchReadsSettingsAndLoadsHomeTwoSecondsLater ()
	{
		// Set before Launch so the launch reads them; audio 0 is expected to leave the listener at
		// volume 0.
		PlayerPrefs.SetInt ("CurrentLv", 3);
		PlayerPrefs.SetInt ("audio", 0);
		Launch ();
		Host.Wait (0.3f);
		Assert.Equal (3, UnlockManager.currentLv);
		Assert.Equal (0f, AudioListener.volume);
		Assert.Equal (0.6f, AudioManager.Instance.bgMusicVolume);
		// GameTest set the bare key, so the prefixed value shows the launch rewrote it.
		Assert.Equal ("com.example.kidsgame.full_version", UnlockManager.full_version);
		Assert.True (Loading.current.isLaunchLoading);
		// A plain loading would load at about 0.15 s; the launch one waits 2 s more.
		Host.Wait (1.8f);
		Assert.False (Printed ("[scene] HomePage"));
		// 1.8 s more (2.1 s in all) was too soon; 0.2 s later, at 2.3 s, HomePage is the active
		// scene.
		Host.Wait (0.2f);
		Assert.Equal ("HomePage", SceneManager.GetActiveScene ().name);
		NoErrors ();
	}

	[Fact]
	public void IntroStartsAfterLoadingShowsButtonsThenEnablesPlay ()
	{
		Launch ();
		// At 2.3 s the loading is still up and the animation held at timeScale 0, with no voice
		// yet.
		Host.Wait (2.3f);
		HomePageManager page = UnityEngine.Object.FindObjectOfType<HomePageManager> ();
		Assert.NotNull (Loading.current);
		Assert.Equal (0f, page.skAnimation.timeScale);
		Assert.False (Printed ("[audio] play Vo/62_2"));

		Host.Wait (0.3f);
		Assert.Null (Loading.current);
		Assert.Equal (1f, page.skAnimation.timeScale);
		Assert.True (Printed ("[audio] play Vo/62_2"));

		// At 9.6 s the standby animation plays on track 1 and the buttons are still at scale zero.
		Host.Wait (7f);
		Assert.Equal ("starpagestandby", page.skAnimation.state.GetCurrent (1).Animation.name);
		Assert.True (page.logo.activeSelf);
		Assert.Equal (Vector3.zero, page.btnReset.transform.localScale);

		// At 13.6 s the five buttons are full size, compared to three decimal places; Play is
		// still at zero and a click on it asks for no interstitial.
		Host.Wait (4f);
		RawImage[] five = { page.btnPrivacy, page.btnReset, page.btnRateUs, page.btnStore, page.btnMore };
		Assert.All (five, b => Assert.Equal (1f, b.transform.localScale.x, 3));
		Assert.Equal (Vector3.zero, page.btnPlay.transform.localScale);
		Host.Click (page.btnPlay.gameObject);
		Assert.False (Printed ("[ads] show SEVEN_CLICKS_FULL"));

		// At 14.9 s Play's Button is enabled and at or above full size.
		Host.Wait (1.3f);
		Assert.True (page.btnPlay.GetComponent<Button> ().enabled);
		Assert.True (page.btnPlay.transform.localScale.x >= 1f);
		NoErrors ();
	}

	[Fact]
	public void PlayLoadsStoryPageAndAsksForAnInterstitial ()
	{
		Home ();
		Host.Click ("Canvas/BtnPlay");
		Assert.True (Printed ("[audio] play Sounds/Home/play"));
		Assert.True (Printed ("[particle] play Particle"));
		Assert.True (Printed ("[ads] show SEVEN_CLICKS_FULL"));
		Assert.Equal (1f, Time.timeScale);
		Assert.NotNull (Loading.current);
		// 1.1 s after the click the story is not loaded yet; by 1.4 s it is.
		Host.Wait (1.1f);
		Assert.False (Printed ("[scene] StoryPage"));
		Host.Wait (0.3f);
		Assert.Equal ("StoryPage", SceneManager.GetActiveScene ().name);
		NoErrors ();
	}

	[Fact]
	public void PlayAsksForNoInterstitialOnceAdsWereRemoved ()
	{
		// The test stands in for the paid store: the stand-in itself never makes the purchase.
		typeof (PluginManager).GetField ("adRemoved", BindingFlags.NonPublic | BindingFlags.Instance).SetValue (PluginManager.Instance, true);
		try {
			Home ();
			Host.Click ("Canvas/BtnPlay");
			Assert.True (Printed ("[audio] play Sounds/Home/play"));
			Assert.DoesNotContain (Host.Lines, l => l.StartsWith ("[ads]"));
		} finally {
			typeof (PluginManager).GetField ("adRemoved", BindingFlags.NonPublic | BindingFlags.Instance).SetValue (PluginManager.Instance, false);
		}
	}

	[Fact]
	public void ResetAsksFirstYesResetsNoKeeps ()
	{
		Home ();
		// Progress is set after the launch, in prefs and in the static field alike, so the dialog
		// has something to reset.
		PlayerPrefs.SetInt ("UnlockMapLevel", 4);
		PlayerPrefs.SetInt ("CurrentLv", 3);
		UnlockManager.currentLv = 3;

		Host.Click ("Canvas/BtnReset");
		ConfirmPopUpController dialog = Host.Find ("Canvas/ConfirmPopUp").GetComponent<ConfirmPopUpController> ();
		Assert.Equal ("Reset all progress?", dialog.txtInfo.text);
		Assert.Equal (45, dialog.txtInfo.fontSize);
		Host.Click ("Canvas/ConfirmPopUp/No");
		Assert.Null (Host.Find ("Canvas/ConfirmPopUp"));
		Assert.Equal (4, UnlockManager.instance.GetUnlockMapLevel ());
		Assert.Equal (3, PlayerPrefs.GetInt ("CurrentLv"));
		Assert.Equal (3, UnlockManager.currentLv);

		Host.Click ("Canvas/BtnReset");
		Host.Click ("Canvas/ConfirmPopUp/Yes");
		Assert.Null (Host.Find ("Canvas/ConfirmPopUp"));
		Assert.Equal (1, UnlockManager.instance.GetUnlockMapLevel ());
		Assert.Equal (1, PlayerPrefs.GetInt ("CurrentLv"));
		Assert.Equal (1, UnlockManager.currentLv);
		NoErrors ();
	}

	[Fact]
	public void RateUsOpensTheStoreAndRemembersIt ()
	{
		Home ();
		Host.Click ("Canvas/BtnRateUs");
		Host.Wait (0.4f);
		Host.Click ("Canvas/RateUsPopUp/Close");
		Host.Wait (0.4f);
		Assert.Null (Host.Find ("Canvas/RateUsPopUp"));
		// Closing without rating opens nothing and leaves the rated flag false.
		Assert.False (UnlockManager.instance.GetRateused ());
		Assert.DoesNotContain (Host.Lines, l => l.StartsWith ("[open]"));

		Host.Click ("Canvas/BtnRateUs");
		Assert.NotNull (Host.Find ("Canvas/RateUsPopUp"));
		Host.Wait (0.4f);
		Host.Click ("Canvas/RateUsPopUp/Rate");
		Assert.True (Printed ("[open] " + UnlockManager.downloadLink));
		Assert.True (UnlockManager.instance.GetRateused ());
		Host.Wait (0.4f);
		Assert.Null (Host.Find ("Canvas/RateUsPopUp"));
		NoErrors ();
	}

	[Fact]
	public void PrivacyOpensTheAndroidAddress ()
	{
		HomePageManager page = Home ();
		Host.Click ("Canvas/BtnPrivacy");
		// Application.platform reports LinuxPlayer here, yet the Android address is the last
		// printed line.
		Assert.Equal ("[open] " + page.androidPrivacyUrl, Host.Lines.Last ());
		NoErrors ();
	}

	[Fact]
	public void BackKeyAsksToQuitUnlessLoadingOrDialog ()
	{
		Home ();
		Host.Click ("Canvas/BtnReset");
		// Escape while the reset dialog is open shows no quit dialog.
		Host.Key (KeyCode.Escape);
		Assert.Null (Host.Find ("Canvas/ConfirmPopUp2"));
		Host.Click ("Canvas/ConfirmPopUp/No");

		Host.Key (KeyCode.Escape);
		Host.Key (KeyCode.Escape);
		Transform canvas = Host.Find ("Canvas").transform;
		// Two presses still leave exactly one ConfirmPopUp2 under the canvas.
		Assert.Single (canvas.Cast<Transform> (), t => t.name == "ConfirmPopUp2");
		Assert.Equal ("Are you sure you want to quit this game?", Host.Find ("Canvas/ConfirmPopUp2").GetComponent<ConfirmPopUpController> ().txtInfo.text);
		Host.Click ("Canvas/ConfirmPopUp2/No");
		Assert.False (Host.quit);

		Host.Key (KeyCode.Escape);
		Host.Click ("Canvas/ConfirmPopUp2/Yes");
		Assert.True (Printed ("[quit]"));

		Host.Click ("Canvas/BtnPlay");
		// After Play a loading is on screen, so Escape asks nothing.
		Host.Key (KeyCode.Escape);
		Assert.Null (Host.Find ("Canvas/ConfirmPopUp2"));
		NoErrors ();
	}

	[Fact]
	public void LogoTapSquashesBouncesAndIgnoresTapsMeanwhile ()
	{
		Home ();
		GameObject logo = Host.Find ("Canvas/Logo");
		LogoController controller = logo.GetComponent<LogoController> ();
		Host.Click (logo);
		// A tap disables the controller and squashes the logo wider than it is tall.
		Assert.False (controller.enabled);
		Assert.True (logo.transform.localScale.x > 1f && logo.transform.localScale.y < 1f);
		Host.Wait (0.2f);
		Assert.True (logo.transform.localScale.x < logo.transform.localScale.y);
		// A tap during the bounce is ignored: the button sound is still counted once.
		Host.Click (logo);
		Assert.Equal (1, Count ("[audio] play button"));

		Host.Wait (0.4f);
		// By 0.6 s the logo is back to 1 by 1 and the controller takes taps again.
		Assert.True (controller.enabled);
		Assert.Equal (1f, logo.transform.localScale.x, 3);
		Assert.Equal (1f, logo.transform.localScale.y, 3);
		Host.Click (logo);
		Assert.Equal (2, Count ("[audio] play button"));
		NoErrors ();
	}
}
