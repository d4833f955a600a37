using System;
using UnityEngine;

/// <summary>
/// 이펙트 리소스가 제거될 시간을 초과하면 오브젝트를 갱신한뒤 파괴
/// </summary>
public class DestroyEffect : MonoBehaviour
{
	public float time;

	public Action callback;
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		time -= Time.deltaTime;
		if (time < 0)
		{
			// Callback runs before Destroy, while the object and its fields still exist.
			if (null != callback)
			{
				callback();
			}
			Destroy(gameObject);
		}
	}
}
