/*
 * Base for game page managers. Awake stores the instance in a static field and finds effect
 * particles and the view and UI controllers by scene object name, and Start begins preloading. The
 * PreLoadComplete override subscribes to unlock messages and ad show/remove events, runs the
 * subclass Init, then removes the loading screen, and OnDestroy undoes those subscriptions. The
 * class also plays voice clips through a lazily added AudioSource, shows a finger tip, gates
 * scenes behind an unlock popup and runs the level complete sequence.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public abstract class GamePageManager : BasePageManager
{
	[HideInInspector]
	public ParticleSystem levelfinishParticle;
	[HideInInspector]
	public ParticleSystem togetherParticle;
	//全屏爆炸
	[HideInInspector]
	public ParticleSystem quanpingParticle;
	//小范围爆炸
	[HideInInspector]
	public ParticleSystem quanpingsmallParticle;
	//大范围爆炸
	[HideInInspector]
	public ParticleSystem BigParticle;
	//大范围爆炸随机
	[HideInInspector]
	public ParticleSystem randomParticle;

	/// <summary>
	/// 手指点击动画
	/// </summary>
	[HideInInspector]
	public Transform fingerTip;

	/// <summary>
	/// Set in Awake, so it refers to the most recently awakened page manager.
	/// </summary>
	public static GamePageManager gamePageInstance;
	[HideInInspector]
	public BaseGameViewController baseGameViewController;
	[HideInInspector]
	public BaseGameUIController baseGameUIController;
	[HideInInspector]
	public int currentLevelIndex;

	private AudioSource m_soundAudio;

	protected virtual void Awake ()
	{
		gamePageInstance = this;

		// Each lookup is by exact object name; a missing object leaves its field null, and the
		// particle play methods below need these objects present.
		GameObject levelfinishTmp = GameObject.Find ("leveldone");
		if (levelfinishTmp) {
			levelfinishParticle = levelfinishTmp.GetComponent<ParticleSystem> ();
		}

		GameObject quanpingTmp = GameObject.Find ("tooldone_fullscreen");
		if (quanpingTmp) {
			quanpingParticle = quanpingTmp.GetComponent<ParticleSystem> ();
		}
		GameObject quanpingsmallTmp = GameObject.Find ("tool_small");
		if (quanpingsmallTmp) {
			quanpingsmallParticle = quanpingsmallTmp.GetComponent<ParticleSystem> ();
		}
		GameObject BigParticleTmp = GameObject.Find ("BigParticle");
		if (BigParticleTmp) {
			BigParticle = BigParticleTmp.GetComponent<ParticleSystem> ();
		}

		GameObject gameView = GameObject.Find ("GameView");
		if (gameView) {
			baseGameViewController = gameView.GetComponent<BaseGameViewController> ();
		}

		GameObject gameUI = GameObject.Find ("Canvas");
		if (gameUI) {
			baseGameUIController = gameUI.GetComponent<BaseGameUIController> ();
		}

		// Filled from GetLevelIndex, which returns -1 unless a subclass overrides it.
		currentLevelIndex = GetLevelIndex ();
	}

	protected virtual void Start ()
	{
		StartPreLoad ();
	}	

	void OnAdsShowHandler(AdType at){
		if (at == AdType.AdTypeInterstitial)
		{
			// Interstitial ads freeze scaled time while shown, and the remove handler sets it back
			// to 1; other ad types change nothing.
			Time.timeScale = 0f;
		}
	}

	void OnAdsRemoveHandler(AdType at){
		if (at == AdType.AdTypeInterstitial) {
			Time.timeScale = 1f;
		}
	}

	override protected void PreLoadComplete ()
	{
		base.PreLoadComplete ();
		// Subscriptions come before Init and the loading screen is removed last, matching the note
		// on RemoveLoading; OnDestroy unsubscribes the same four handlers.
		Messenger.AddListener (GameManager.EVENT_UNLOCK_CONTENT, OnUnlockContents);
		Messenger.AddListener (GameManager.EVENT_UNLOCK_LEVEL, OnUnlockLevels);
		PluginManager.Instance.OnAdsShowHandler += OnAdsShowHandler;
		PluginManager.Instance.OnAdsRemoveHandler += OnAdsRemoveHandler;
		Init ();
		RemoveLoading ();
	}

    override protected void displayPreLoadTextures()
    {
        base.displayPreLoadTextures();
    }
	// Call after preload complete and init complete
	protected void RemoveLoading ()
	{
		//移除载入界面
		if (Loading.current) {
			// OnLoadingRemoved runs only after the loading screen reports it is gone, or at once
			// when no loading screen exists.
			Loading.current.OnRemoved += 
			delegate(Loading loading) {
				OnLoadingRemoved ();
			};
			Loading.current.Remove ();
		} else {//直接进入不会出现Level Loading的情况
			OnLoadingRemoved ();
		}
	}

	virtual protected void OnLoadingRemoved ()
	{
	}

	protected abstract void Init ();

	virtual protected void OnUnlockContents ()
	{
	}

	virtual protected void OnUnlockLevels ()
	{
	}

	virtual protected int GetLevelIndex ()
	{
		return -1;
	}

	//播放随机声音
	protected string[] sounds = new string[]{ "Vo/f_good", "Vo/f_great", "Vo/f_welldone" };
	/// <summary>
	/// Index of the last clip played; -1 lets the first pick be any clip.
	/// </summary>
	private int m_soundIndex = -1;
	protected int randCount = 3;
	/// <summary>
	/// Call counter for PlayRandomSound. With randCount 3 it starts at 3, so the first call wraps
	/// to 0 and plays, the next two calls only count (1, 2), and the fourth plays again.
	/// </summary>
	private int m_randCount = 3;

	//声音组件
	AudioSource soundAudio {
		get {
			if (!m_soundAudio) {
				// Added to this GameObject on first use and reused afterwards, set not to loop and
				// not to play on awake.
				m_soundAudio =  gameObject.AddComponent<AudioSource>();
				m_soundAudio.loop = false;
				m_soundAudio.playOnAwake = false;
			}

			return m_soundAudio;
		}
	}

	//设置声音集
	public void SetSounds (string[] snd)
	{
		sounds = snd;
	}

	//强制下一次可以播放声音
	public void ResetSoundRandCount ()
	{
		m_randCount = randCount;
	}

	//播放声音
	public void PlayRandomSound ()
	{
		m_randCount++;
		if (m_randCount >= randCount) {
			m_randCount = 0;
		}

		if (m_randCount == 0) {
			// Redraws until the index differs from the last one, so the same clip is not heard
			// twice in a row; with fewer than two clips any index is accepted.
			while (true) {
				int index = UnityEngine.Random.Range (0, sounds.Length);
				if (m_soundIndex != index || sounds.Length < 2) {
					m_soundIndex = index;

					break;
				}
			}

			AudioClip clip = Resources.Load (sounds [m_soundIndex]) as AudioClip;
			soundAudio.PlayOneShot (clip, 1.0f);
		}
	}

	//播放声音立即
	public void PlayRandomSoundImmediately ()
	{
		// Counts toward the PlayRandomSound cycle but plays regardless of it.
		m_randCount++;
		while (true) {
			int index = UnityEngine.Random.Range (0, sounds.Length);
			if (m_soundIndex != index || sounds.Length < 2) {
				m_soundIndex = index;
				break;
			}
		}

		AudioClip clip = Resources.Load (sounds [m_soundIndex]) as AudioClip;
		soundAudio.PlayOneShot (clip, 1.0f);
	}

	//播放声音
	public void PlayAudio (string path, bool addRandomCount = true)
	{
		// Counting here brings the next PlayRandomSound closer to its turn.
		if (addRandomCount)
			m_randCount++;
		
		AudioClip clip = Resources.Load (path) as AudioClip;
		soundAudio.PlayOneShot (clip, 1.0f);
	}

	public void StopSound ()
	{
		soundAudio.Stop ();
	}

	#region FingerTip

	public void ShowFingerTip ()
	{
		if (fingerTip == null) {
			return;
		}

		fingerTip.gameObject.SetActive (true);
	}

	public void ShowFingerTip (Vector3 worldPos)
	{
		if (fingerTip == null) {
			return;
		}
		fingerTip.gameObject.SetActive (true);
		fingerTip.position = worldPos;
	}

	public void HideFingerTip ()
	{
		if (fingerTip == null) {
			return;
		}
		fingerTip.gameObject.SetActive (false);
	}

	#endregion

	/// <summary>
	/// 加载关卡前先查询是否解锁，如果没有解锁会弹出相应关卡解锁界面
	/// </summary>
	/// <param name="sceneId">Scene identifier.</param>
	/// <param name="onLockRemoved">On lock removed.</param>
	public void ShowSceneLock (string sceneId, Action onLockRemoved)
	{
		// When the scene is locked, the SceneLocked prefab is instantiated and given the id and
		// the callback. It is placed as the last child of the Canvas-tagged object so it draws
		// above its siblings, with unit scale and zero offset. An unlocked scene runs the callback
		// at once.
		if (!UnlockManager.instance.GetMapSceneUnlockStatus (sceneId)) {
			Transform objPrefab = Resources.Load<Transform> ("SceneLocked");
			Transform obj = GameObject.Instantiate (objPrefab);
			ScenLockedController c = obj.GetComponent<ScenLockedController> ();
			c.unlockId = sceneId;
			c.removed = onLockRemoved;
			Transform canvas = GameObject.FindWithTag ("Canvas").transform;
			obj.SetParent (canvas);
			obj.SetAsLastSibling ();
			obj.localScale = Vector3.one;
			obj.localPosition = Vector3.zero;
		} else {
			if (onLockRemoved != null) {
				onLockRemoved ();
			}
		}
	}

	override protected void OnDestroy ()
	{
		Messenger.RemoveListener (GameManager.EVENT_UNLOCK_CONTENT, OnUnlockContents);
		Messenger.RemoveListener (GameManager.EVENT_UNLOCK_LEVEL, OnUnlockLevels);
		PluginManager.Instance.OnAdsShowHandler -= OnAdsShowHandler;
		PluginManager.Instance.OnAdsRemoveHandler -= OnAdsRemoveHandler;
		base.OnDestroy ();
	}
	// 关卡完成
	virtual public void SetLevelComplete(){
		StartCoroutine(ShowLevelComplete());
	}

	IEnumerator ShowLevelComplete(){
		// Raises the unlocked map level only forward: with currentLevelIndex 4 and an unlocked
		// level of 3, sharedData and the map level become 5, while an unlocked level of 5 or more
		// is left as is.
		if (UnlockManager.instance.GetUnlockMapLevel () < currentLevelIndex + 1) {
			sharedData ["UnlockedMap"] = currentLevelIndex + 1;
			//这是记录地图还有几关没做，从0开始，做完第一关【第7章后面】就是0
			//虽然下标是从0开始的，但是sharedData存储 可以记录是第几关了，进入地图就是加载明处的背景
			UnlockManager.instance.SetMapLevel(currentLevelIndex + 1);
			//SetMapLevel【地图第几关UnlockedMap】设置为0，解锁地图关卡之内的关卡【加载章节】
		}

		UnlockManager.instance.SaveLvCompleteCount ();

		AudioManager.Instance.PlaySoundEffect("UI/all_done");
		levelfinishParticle.Play ();
		BlockLayer.Show ("BlockLayer2");
		// The block layer stays for two seconds while the finish sound and particle play, before
		// the next screen is chosen.
		yield return new WaitForSeconds (2f);
		BlockLayer.Remove (0f);

		// 移除后，检查以下人物是否已全部解锁人物,然后切换场景到主菜单
		if (UnlockManager.instance.GetUnlockAllContent() || UnlockManager.instance.GetUnlockFullVersion() || PresentPopupController.AllPresentGot )
		{
			// With everything unlocked, the full version or every present collected, the map page
			// loads; otherwise the present popup is shown.
			Loading.Create("MapPage", 0.5f);
		}else{
			BasePopUp.Show<PresentPopupController>("PresentPopup");
		}
	}

	public void PlayQuanpingsmallParticleAt(Transform t){
		PlayQuanpingsmallParticleAt (t.position);
	}

	public void PlayQuanpingsmallParticleAt(Vector3 position, bool playSound = true){
		quanpingsmallParticle.transform.position = position;
		quanpingsmallParticle.Play ();
		if (playSound) {
			AudioManager.Instance.PlaySoundEffect ("UI/shiny");
		}
    }

    public void PlayQuanpingBigParticleAt(Vector3 position, bool playSound = true)
    {
        BigParticle.transform.position = position;
        BigParticle.Play();
        if (playSound)
        {
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
        }
    }
	public void PlayQuanpingRandomBigParticleAt(Vector3 position, bool playSound = true)
	{
		// The int overload of Random.Range excludes its upper bound, so this picks 1 or 2 and
		// looks up bigRandomParticle1 or bigRandomParticle2 by name on every call.
		int randomIndex = UnityEngine.Random.Range (1, 3);
		randomParticle = GameObject.Find (string.Format ("bigRandomParticle{0}", randomIndex)).GetComponent<ParticleSystem>();
		randomParticle.transform.position = position;
		randomParticle.Play();
		if (playSound)
		{
			AudioManager.Instance.PlaySoundEffect("UI/shiny");
		}
	}
	public void PlayQuanpingRandomSmallParticleAt(Vector3 position, bool playSound = true)
	{
		// Same 1-or-2 choice, here among the small random particle objects.
		int randomIndex = UnityEngine.Random.Range (1, 3);
		randomParticle = GameObject.Find (string.Format ("smallRandomParticle{0}", randomIndex)).GetComponent<ParticleSystem>();
		randomParticle.transform.position = position;
		randomParticle.Play();
		if (playSound)
		{
			AudioManager.Instance.PlaySoundEffect("UI/shiny");
		}
	}
}
