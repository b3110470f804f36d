/*
 * Drives the animated home screen. Init hides and disables the play button and freezes the Spine
 * intro. Once the loading screen is removed, ShowAnim plays the intro, drops in the logo, reveals
 * the side buttons and finally brings in a pulsing play button. Button handlers start the story
 * page, reset progress through UnlockManager, open the rating popup or the platform's privacy
 * page, and Escape asks before quitting.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using Spine.Unity;


public class HomePageManager : GamePageManager {

	[Space]
	public RawImage btnPrivacy;
	[Space]
	public RawImage btnRateUs;
	[Space]
	public RawImage btnPlay;
	[Space]
	public RawImage btnStore;
	[Space]
	public RawImage btnReset;
	[Space]
	public RawImage btnMore;
	public SpriteRenderer bg;

	public string iosPrivacyUrl;
	public string androidPrivacyUrl;

	public GameObject logo;
	private Texture m_logoTex;
	private Texture m_cacheStartpageTex;

	public SkeletonAnimation skAnimation;
	public SkeletonAnimation LogoSkAnimation;
	public ParticleSystem logoParticle;
	public ParticleSystem logoParticle2;

	protected override void Init ()
	{
		btnPlay.transform.localScale = Vector3.zero;
		btnPlay.GetComponent<Button>().enabled=false;

		skAnimation.state.SetAnimation(0,"starpage",false);
		// A time scale of 0 holds the intro on its first frame until ShowAnim sets it back to 1.
		skAnimation.timeScale=0;
	}

	IEnumerator DelayCallBack(float delay,System.Action callback)
	{
		yield return new WaitForSeconds (delay);
		callback ();
	}

	public void SetAnchorPosOffset(RectTransform rt,Vector2 offset)
	{
		// Example: anchoredPosition (100, 50) with offset (10, -5) becomes (110, 45).
		Vector2 pos = rt.anchoredPosition;
		pos += offset;
		rt.anchoredPosition = pos;
	}

	public void displayTextures()
	{
	}

	protected override void PreLoadComplete ()
	{
		base.PreLoadComplete ();
	}

	protected override void OnLoadingRemoved ()
	{
		StartCoroutine(ShowAnim());
	}

	IEnumerator ShowAnim()
	{
		skAnimation.timeScale=1;
		AudioManager.Instance.PlaySoundEffect("Vo/62_2",1,0);
		AudioManager.Instance.PlaySoundEffect("walk2",1,3.3f);
		// The logo tween below is not awaited, so the side buttons appear about 3.5 seconds after
		// the logo starts dropping.
		yield return new WaitForSeconds(6.667f);
		skAnimation.state.SetAnimation(1,"starpagestandby",true);
		logo.SetActive (true);

		AudioManager.Instance.PlaySoundEffect("drop",1,0.7f);

		logo.GetComponent<RectTransform> ().DOAnchorPosY (-420, 1).SetEase (Ease.OutBack).OnComplete (()=>{
			logoParticle.Stop();
			logoParticle2.Play();
			AudioManager.Instance.PlaySoundEffect("Sounds/Home/logo",1,1);
			LogoSkAnimation.state.SetAnimation(1,"star",false);

			AudioManager.Instance.PlaySoundEffect("logoEffect3001",1,0.5f);

			// The star animation plays once, then after 5.667 seconds the logo loops its standby
			// animation.
			StartCoroutine(DelayCallBack(5.667f,()=>{
				LogoSkAnimation.state.SetAnimation(1,"standby",true);
				
			}));
		});

		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		yield return new WaitForSeconds (3.5f);
		btnPrivacy.GetComponent<UIEffect> ().show ();
		btnReset.GetComponent<UIEffect> ().show ();
		btnRateUs.GetComponent<UIEffect> ().show ();
		btnStore.GetComponent<UIEffect> ().show ();
		btnMore.GetComponent<UIEffect> ().show ();

		yield return new WaitForSeconds (1.5f);
		// The button stays disabled until this scale-in completes, about 12.2 seconds after the
		// intro starts (6.667 + 3.5 + 1.5 + 0.5 seconds, plus two frames).
		yield return	btnPlay.transform.DOScale (Vector3.one, 0.5f).SetEase(Ease.OutBack).WaitForCompletion ();
		btnPlay.GetComponent<Button>().enabled=true;
		// A loop count of -1 repeats forever, yo-yoing between scale 1 and 1.1.
		btnPlay.transform.DOScale (Vector3.one * 1.1f, 0.8f).SetLoops (-1, LoopType.Yoyo).SetEase (Ease.InOutSine);
	}

	public void OnClickPlay()
	{
		AudioManager.Instance.PlaySoundEffect ("Sounds/Home/play",1,0f);
		btnPlay.GetComponentInChildren<ParticleSystem>().Play();
		Loading.Create ("StoryPage", 1.2f);
		// Ads show only when they have not been removed by purchase.
		if(!PluginManager.Instance.IsAdRemovedByIAP){
			AdsManager.Instance.ShowAds(AdType.SEVEN_CLICKS_FULL);
		}
	}

	public void OnClickReset(){
		ConfirmPopUpController alert=ConfirmPopUpController.CreateAlert();
		alert.txtInfo.fontSize+=5;
		alert.Show ("Reset all progress?", (bool result) => {
			if(result){
				// Clears only the map level and the current level, while purchase flags stay set.
				UnlockManager.instance.ResetMapLevel();
			}
		});
	}

	public void OnClickRateus(){//打开评分页面
		BasePopUp.Show<RateUsPopUp> ("RateUsPopUp", null);

	}

	public void OnClickPrivacy()
	{
		// Any platform other than iPhone, including the editor, opens the Android URL.
		Application.OpenURL (Application.platform == RuntimePlatform.IPhonePlayer ? iosPrivacyUrl : androidPrivacyUrl);
	}

	void OnDisable()
	{
	}

	void Update()
	{
				// Opens the quit prompt only when no loading screen is active and no confirm popup
				// is already open, so repeated Escape presses don't stack dialogs.
				if(Loading.current==null && Input.GetKeyDown (KeyCode.Escape) && ConfirmPopUpController.instance == null)
				{
			ConfirmPopUpController alert=ConfirmPopUpController.CreateAlert2();
						alert.Show("Are you sure you want to quit this game?", (bool result) => {
							if(result) {
								PluginManager.Instance.QuitGame(); 
							}
						});
				}
		}
}
