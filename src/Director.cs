/*
 * 场景管理脚本
 * 功能： event handler/scene view animation manager 返回按钮处理...
 * */

using UnityEngine;
using GameUtils;

public abstract class Director : MonoBehaviour {
	
	/////////////////////////////////////
	// 游戏暂停 & 继续
	public static string EVENT_PAUSE = "DIRECTOR_ON_PAUSE_EVENT";
	public static string EVENT_RESUME = "DIRECTOR_ON_RESUME_EVENT";
	/// <summary>
	/// Nesting depth of pause events: only the first pause calls OnDirectorPause, and only the
	/// resume that brings the count back to zero calls OnDirectorResume, so pause, pause, resume
	/// leaves it at 1 and still paused.
	/// </summary>
	private int _pauseCount = 0 ;
	public abstract void OnDirectorPause() ;
	public abstract void OnDirectorResume() ;
	
	/// <summary>
	/// Pause and resume messages reach the director only while it is enabled.
	/// </summary>
	protected virtual void OnEnable()
	{
		Messenger.AddListener(EVENT_PAUSE,_OnPause);
		Messenger.AddListener(EVENT_RESUME,_OnResume);
	}
		
	
	protected virtual void OnDisable()
	{
		Messenger.RemoveListener(EVENT_PAUSE,_OnPause);
		Messenger.RemoveListener(EVENT_RESUME,_OnResume);
	}
	
	private void _OnPause()
	{
		if(_pauseCount ++ == 0)
			OnPause() ;
	}
	private void _OnResume()
	{
		_pauseCount -- ;
		if(_pauseCount == 0)
			OnResume() ;
	}
	
	private void OnPause()
	{
		OnDirectorPause() ;
	}
	private void OnResume()
	{
		OnDirectorResume() ;
	}

	void Update () {
	}
}
