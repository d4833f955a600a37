/*
 * Drives the cure gun, which slides in on a position tween and then bobs until it is pressed.
 * While the press is held, each frame casts a ray through the centre of this object's camera at
 * the Elfin layer. A collectable creature that is hit is marked as hit by the gun and the suction
 * sound plays; a miss or a release lets it go. A click sends a CureInject command.
 */
using UnityEngine;
using System.Collections;

public class GunLogic : MonoBehaviour
{

	/// <summary>
	/// Set in Awake; if several GunLogic objects wake, the last one wins.
	/// </summary>
	public static GunLogic instance;
	public GameObject gun;
	bool shootState;
	bool isGunReady;
	bool enterCure;

	GameObject tmpShootElfin;
	bool IsShoot ;
	bool tmpShoot;
	bool isFloatStart;
	/// <summary>
	/// Bob step per frame in radians and bob height: one full bob takes 2π/0.02, about 314 frames,
	/// and swings ±0.1 units.
	/// </summary>
	float perRadian = 0.02f;
	float radian;
	float radius = 0.1f;
	Vector3 oldPos;
	ElfinAI hitElfinScript;
	void Awake ()
	{

		instance = this;
	}

	void Start ()
	{
 
		UIEventListener.Get (gun).onPress = OnShootHandler;
		UIEventListener.Get (gun).onClick = OnInjectHandler;
		isGunReady = false;
	}

	public void InitGun ()
	{    
		gun.SetActive(true);
		// The flags that let Update restart the bob are raised only once the slide-in finishes, so
		// the gun does not float while still moving.
		gun.GetComponent<TweenPosition>().SetOnFinished( ()=>{
			enterCure = true;
			isGunReady = true;


			if(!isFloatStart)
			{
				// Started by name so that StopCoroutine with the same string in HideGun can stop
				// it; Unity's string stop only reaches coroutines started by string.
				StartCoroutine("GunFloat");
			}

		});
		gun.GetComponent<TweenPosition>().PlayForward();

	}

	public void HideGun()
	{
		isFloatStart = false;
		enterCure = false;
		StopCoroutine("GunFloat");
		// After a scene change the gun is gone with its scene: nothing to put away.
		if (gun == null) return;
		// Clearing the finish callback keeps the reverse play from firing it and marking the gun
		// ready again.
		gun.GetComponent<TweenPosition>().onFinished.Clear();
		gun.GetComponent<TweenPosition>().PlayReverse();
	}	

	void OnShootHandler (GameObject o, bool isPressed)
	{
		shootState = isPressed;
		Debug.Log ("ShootGun Pressed");

	}


	void OnInjectHandler (GameObject o)
	{
		Facade.Instance.SendMessageCommand ("CureInject", null);
	}

	IEnumerator GunFloat ()
	{
		oldPos = gun.transform.localPosition;
		isFloatStart = true;
		radian = 0;
		while (!shootState) {
			radian += perRadian;
			float dy = Mathf.Sin (radian) * radius;
			gun.transform.localPosition = oldPos + new Vector3 ( 0 , dy , 0 );
			yield return null;
		}
		gun.transform.localPosition = oldPos;
		isFloatStart = false;
	}
 




	void Update ()
	{    

		if(shootState) {
			Ray ray = GetComponent<Camera>().ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f));        
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("Elfin")))	
			{
				if(hit.collider.CompareTag( "Elfin" )) 		
				{
					// Same creature as last frame: its ElfinAI is fetched again only if the cached
					// one was cleared.
					if(hit.collider.gameObject == tmpShootElfin)
					{
						if(!hitElfinScript && tmpShootElfin != null)
						{
							hitElfinScript = tmpShootElfin.GetComponent<ElfinAI>();	
							hitElfinScript.isHitByGun = false;
						}
						
					}
					else
					{
						// On a switch of target the previous creature's flag is cleared first, so
						// only one creature is held at a time.
						if(tmpShootElfin != null)
						{
							tmpShootElfin.GetComponent<ElfinAI>().isHitByGun =  false ;
						
						}
						
						tmpShootElfin = hit.collider.gameObject; 
						if(tmpShootElfin != null)
						{
							hitElfinScript =  tmpShootElfin.GetComponent<ElfinAI>();
							hitElfinScript.isHitByGun = false ;
						}
					}
					
					if(hitElfinScript.canBeCollect )
					{
						Debug.Log("hit elfin");
						hitElfinScript.isHitByGun = true;
						IsShoot = true;
						SoundManager.instance.PlayingSound(SoundManager.SoundType.SOUND_CURE_GUN_SUCTION);

					}
				}
			}
			else
			{
				if(tmpShootElfin != null && hitElfinScript != null && hitElfinScript.canBeCollect && IsShoot)
				{
					hitElfinScript.isHitByGun = false ;
					
					SoundManager.instance.StopSound(SoundManager.SoundType.SOUND_CURE_GUN_SUCTION);
					IsShoot = false;
					hitElfinScript = null;
					tmpShootElfin = null;
				}
			}
		} else
		{
				// Restarts the bob after a release, but only after the slide-in has finished and
				// until HideGun clears enterCure.
				if(!isFloatStart && isGunReady  && enterCure)
				{
					StartCoroutine("GunFloat");
				}

			if(tmpShootElfin != null && hitElfinScript != null && hitElfinScript.canBeCollect)
			{
				hitElfinScript.isHitByGun = false ;
				
				SoundManager.instance.StopSound(SoundManager.SoundType.SOUND_CURE_GUN_SUCTION);
				IsShoot = false;
				hitElfinScript = null;
				tmpShootElfin = null;
			}
		}
	}

  
}
