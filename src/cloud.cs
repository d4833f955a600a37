/*
 * Drifts a UITexture horizontally, hides it past one edge for a random pause, then flies it again.
 * Init sets the direction and speed and starts Sleep. Sleep places the sprite, waits, shows it and
 * sets active to MoveAndCheck, which LateUpdate calls each frame until the sprite passes limitX.
 */
using UnityEngine;
using System.Collections;

public class Cloud:MonoBehaviour {
	private int direction = 0;

	int limitX = 927;
	float maxY = 319;
	float minY = 205;

	private float flowSpeed = 0.0f;

	delegate void function();
	private event function active;
	private UITexture mSprite;

	public void Init(int direction,float speed,float offsetPosX) {
		this.direction = direction;

		// For example, a speed of 0.1 gives 0.0618, which is clamped up to 0.08; any speed above
		// about 0.162 gives 0.1.
		flowSpeed = UnityEngine.Mathf.Clamp(0.618f*speed,0.08f,0.1f);

		mSprite = GetComponent<UITexture>();
		StartCoroutine("Sleep",offsetPosX);
	}

	void LateUpdate() {
		if (active != null)
			active();
	}

	void MoveAndCheck() {
		transform.Translate(Vector3.right * direction * flowSpeed*Time.deltaTime);
	
		// Multiplying by direction lets one test serve both directions: with direction -1, any x
		// below -927 triggers.
		if(transform.localPosition.x*direction > limitX) {
			// Clearing active stops movement while Sleep runs.
			active = null;
			StartCoroutine("Sleep",-1);
		}
	}

	IEnumerator Sleep(float offsetPosX) {
		float time = 0.0f;
		float sleepTime = Random.Range(0.0f, 10.0f);
		mSprite.enabled = false;
		// An offset of -1 marks a respawn exactly at the opposite edge. Otherwise the start is
		// pushed further out: with direction 1 and offset 100, x is -1027.
		transform.localPosition = new Vector3(offsetPosX == -1 ? -direction * limitX : -direction *(limitX+offsetPosX), Random.Range(minY,maxY));
		while (time < sleepTime) {
			yield return 0;
			time += Time.deltaTime;
		}
		mSprite.enabled = true;
		active = MoveAndCheck;
	}
}
