/*
 * Scene-wide Scheduler component reached through Instance. The first access creates a GameObject
 * and adds the component, whose Awake stores itself in the static field and renames the object.
 * Any later Scheduler destroys its own GameObject in Awake, so one instance remains. Scheduled
 * entries are keyed by string in a dictionary of ScheduleTarget records.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Scheduler : MonoBehaviour
{

	private static Scheduler m_instance;

    private Dictionary<string, ScheduleTarget> _scheduleFunctionsDic = new Dictionary<string, Scheduler.ScheduleTarget>();

	public static Scheduler Instance
	{
		get {
			if( m_instance == null){
				var go = new GameObject();
				go.name = "Scheduler";
				// AddComponent runs Awake immediately, so m_instance is already set when this
				// returns.
				return go.AddComponent<Scheduler>();
			}
			return m_instance;
		}
	}

	void Awake()
	{
		if( m_instance!=null){
			Destroy(gameObject);
			return;
		}
		name = "[Scheduler]";
		m_instance = this;
	}

    private bool CheckScheduler(string key,Action func)
    {
		return true;
    }

    public void Schedule(string key, Action function)
    {
        if(!CheckScheduler(key, function))
            Debug.Log("Schedule: " + key + " is running! ");
    }

    public void Schedule(string key, float interval, Action function)
    {
    }

    public void Schedule(string key, float interval, int times, Action function)
    {
    }

    public void Pause()
    {
    }

    public void Resume()
    {
    }

    #region tmp
	class ScheduleTarget
	{
		public string key = string.Empty;
		public Action function;
		public float interval = 0.001f;
		public int times = -1;
	}
	
    // Use this for initialization
	void Start ()
    {
	}
	// Update is called once per frame

	void Update ()
    {
	}

    #endregion tmp
}
