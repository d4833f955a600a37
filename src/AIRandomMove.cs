/*
 * Moves the object in random straight-line bursts with pauses between them, inside a 60-unit cube
 * centred on the local origin. Start rolls the first burst. Each Update moves the object while
 * timeCounter1 is below moveTime, then runs timeCounter2 until stopTime passes and rolls a new
 * burst. Check runs every frame: it clamps the position to ±30, reverses the velocity on the axis
 * that crossed, and ejects the object from the inner ±10 cube.
 */
using System;
using UnityEngine;
public class AIRandomMove : MonoBehaviour
{
	// 이동 값
	private float stopTime;
	private float moveTime;
	private float vel_x;
	private float vel_y;
	private float vel_z;
	private int curr_frame;
	private int total_frame;
	/// <summary>
	/// timeCounter1 times the moving phase and timeCounter2 times the pause after it; both reset
	/// together only when a new burst is rolled.
	/// </summary>
	private float timeCounter1 = 0.0f;
	private float timeCounter2 = 0.0f;

	// 이동 범위
	private float maxPos_x = 30;
	/// <summary>
	/// The sub values bound an inner cube, open at ±10, that Check moves the object out of.
	/// </summary>
	private float subRPos_x = 10;
	private float subLPos_x = -10;
	private float maxPos_y = 30;
	private float subRPos_y = 10;
	private float subLPos_y = -10;
	private float maxPos_z = 30;
	private float subRPos_z = 10;
	private float subLPos_z = -10;
	private float minPos_x = -30;
	private float minPos_y = -30;
	private float minPos_z = -30;


	private int negativePos;
	private int positivePos;
	private int pos_x;
	private int pos_y;
	private int pos_z;

	// Use this for initialization
	void Start()
	{
		Change();
	}

	// Update is called once per frame
	void Update()
	{
		timeCounter1 += Time.deltaTime;
		if (timeCounter1 < moveTime)
		{
			// The step is per frame and not scaled by deltaTime, so a velocity of 7 moves 0.1
			// units each frame.
			transform.Translate(vel_x / 70, vel_y / 70, vel_z / 70, Space.World);
		}
		else
		{
			timeCounter2 += Time.deltaTime;
			if (timeCounter2 > stopTime)
			{
				Change();
				timeCounter1 = 0;
				timeCounter2 = 0;
			}
		}
		Check();
	}

	void Change()
	{
		// Integer arguments select the int overload, whose max is exclusive. So stopTime is 1 to 4
		// whole seconds, moveTime is 1 to 19, and each velocity is -10 to 9. A velocity of 0
		// leaves that axis still.
		stopTime = UnityEngine.Random.Range(1, 5);
		moveTime = UnityEngine.Random.Range(1, 20);
		vel_x = UnityEngine.Random.Range(-10, 10);
		vel_y = UnityEngine.Random.Range(-10, 10);
		vel_z = UnityEngine.Random.Range(-10, 10);
	}

	void Check()
	{
		if (transform.localPosition.x > maxPos_x)
		{
			// Reversing the velocity and pinning the object to the face makes it bounce. The
			// flipped sign persists until Change rolls again.
			vel_x = vel_x * -1;
			transform.localPosition = new Vector3(maxPos_x, transform.localPosition.y, transform.localPosition.z);
		}
		if (transform.localPosition.x < minPos_x)
		{
			vel_x = vel_x * -1;
			transform.localPosition = new Vector3(minPos_x, transform.localPosition.y, transform.localPosition.z);
		}

		if (transform.localPosition.y > maxPos_y)
		{
			vel_y = vel_y * -1;
			transform.localPosition = new Vector3(transform.localPosition.x, maxPos_y, transform.localPosition.z);
		}
		if (transform.localPosition.y < minPos_y)
		{
			vel_y = vel_y * -1;
			transform.localPosition = new Vector3(transform.localPosition.x, minPos_y, transform.localPosition.z);
		}

		if (transform.localPosition.z > maxPos_z)
		{
			vel_z = vel_z * -1;
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, maxPos_z);
		}
		if (transform.localPosition.z < minPos_z)
		{
			vel_z = vel_z * -1;
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, minPos_z);
		}

		// The strict comparisons mean a point lying exactly on a face at ±10 counts as outside.
		if (transform.localPosition.x < subRPos_x && transform.localPosition.x > subLPos_x)
		{
			if (transform.localPosition.y < subRPos_y && transform.localPosition.y > subLPos_y)
			{
				if (transform.localPosition.z < subRPos_z && transform.localPosition.z > subLPos_z)
				{
					// One negative and one positive value are shared by all three axes, so each
					// axis lands at -30..-11 or 10..29, e.g. (-17, 22, -17). Both ranges lie
					// outside the inner cube, and the velocity is left unchanged.
					negativePos = UnityEngine.Random.Range(-30, -10);
					positivePos = UnityEngine.Random.Range(10, 30);
					pos_x = UnityEngine.Random.Range(0, 2) == 0 ? negativePos : positivePos;
					pos_y = UnityEngine.Random.Range(0, 2) == 0 ? negativePos : positivePos;
					pos_z = UnityEngine.Random.Range(0, 2) == 0 ? negativePos : positivePos;
					transform.localPosition = new Vector3(pos_x, pos_y, pos_z);
				}
			}
		}
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;

		// No Gizmos.matrix is set, so these twelve edges outline the ±30 cube in world coordinates
		// around the world origin.
		Gizmos.DrawLine(new Vector3(-30, -30, -30), new Vector3(30, -30, -30));
		Gizmos.DrawLine(new Vector3(30, -30, -30), new Vector3(30, -30, 30));
		Gizmos.DrawLine(new Vector3(30, -30, 30), new Vector3(-30, -30, 30));
		Gizmos.DrawLine(new Vector3(-30, -30, 30), new Vector3(-30, -30, -30));
		Gizmos.DrawLine(new Vector3(-30, -30, -30), new Vector3(-30, 30, -30));
		Gizmos.DrawLine(new Vector3(-30, 30, -30), new Vector3(30, 30, -30));
		Gizmos.DrawLine(new Vector3(30, 30, -30), new Vector3(30, -30, -30));
		Gizmos.DrawLine(new Vector3(-30, 30, -30), new Vector3(-30, 30, 30));
		Gizmos.DrawLine(new Vector3(-30, 30, 30), new Vector3(30, 30, 30));
		Gizmos.DrawLine(new Vector3(30, 30, 30), new Vector3(30, 30, -30));
		Gizmos.DrawLine(new Vector3(-30, 30, 30), new Vector3(-30, -30, 30));
		Gizmos.DrawLine(new Vector3(30, 30, 30), new Vector3(30, -30, 30));

		// The same twelve edges for the inner ±10 cube.
		Gizmos.DrawLine(new Vector3(-10, -10, -10), new Vector3(10, -10, -10));
		Gizmos.DrawLine(new Vector3(10, -10, -10), new Vector3(10, -10, 10));
		Gizmos.DrawLine(new Vector3(10, -10, 10), new Vector3(-10, -10, 10));
		Gizmos.DrawLine(new Vector3(-10, -10, 10), new Vector3(-10, -10, -10));
		Gizmos.DrawLine(new Vector3(-10, -10, -10), new Vector3(-10, 10, -10));
		Gizmos.DrawLine(new Vector3(-10, 10, -10), new Vector3(10, 10, -10));
		Gizmos.DrawLine(new Vector3(10, 10, -10), new Vector3(10, -10, -10));
		Gizmos.DrawLine(new Vector3(-10, 10, -10), new Vector3(-10, 10, 10));
		Gizmos.DrawLine(new Vector3(-10, 10, 10), new Vector3(10, 10, 10));
		Gizmos.DrawLine(new Vector3(10, 10, 10), new Vector3(10, 10, -10));
		Gizmos.DrawLine(new Vector3(-10, 10, 10), new Vector3(-10, -10, 10));
		Gizmos.DrawLine(new Vector3(10, 10, 10), new Vector3(10, -10, 10));


	}
}
