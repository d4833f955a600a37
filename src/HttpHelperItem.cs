/*
 * Runs one WWW request as a coroutine and passes the result to the stored callback: bytes or text
 * depending on responseType, or the string "error" on failure. Request stores the parameters,
 * resets isDone and starts StartRequest by name.
 */
using System;
using System.Collections;
using UnityEngine;
public class HttpHelperItem : MonoBehaviour
{
	private Action<object> callback;

	private string responseType;

	private string url;

	private WWWForm formData;

	public bool isDone;

	public void Request(string url, WWWForm formData, Action<object> callback, string responseType)
	{
		this.callback = callback;
		this.responseType = responseType;
		this.url = url;
		this.formData = formData;
		isDone = false;
		StartCoroutine("StartRequest");
	}

	/// <summary>
	/// Waits about two seconds of frame time, then, if the request is still not done, stops every
	/// coroutine on this component and reports "error".
	/// </summary>
	private IEnumerator TimeOutCheck()
	{
		float time = 2f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return 0;
		}

		if (!isDone)
		{
			StopAllCoroutines();
			callback("error");
			Debug.Log("HttpTimeOut");
		}
	}

	private IEnumerator StartRequest()
	{
		WWW www = null;
		// With no form the request is a plain GET, while a form makes WWW send a POST.
		if (formData == null)
		{
			www = new WWW(url);
		}
		else
		{
			www = new WWW(url, formData);
		}

		yield return www;
		if (www.isDone && string.IsNullOrEmpty(www.error))
		{
			// A responseType matching neither BYTE nor TEXT finishes without calling the callback.
			if (responseType == ResponseTypeInfo.BYTE)
			{
				if(callback != null)
				{
					callback(www.bytes);
				}
				
			}
			else if (responseType == ResponseTypeInfo.TEXT && callback != null)
			{
				callback(www.text);
			}
		}
		else if(callback != null)
		{
			callback("error");
		}
		www.Dispose();
		StopCoroutine("StartRequest");

		isDone = true;
	}
}
