/*
 * Downloads one URL on a background thread into a fixed file under savePath, resuming from
 * whatever that file already holds. DownLoad starts the thread, and StartDownLoad first asks for
 * the total size with a HEAD request, then requests only the missing byte range and appends each
 * chunk while updating Progress. Callers poll Progress, Status and Error from another thread, and
 * Close sets a flag that ends the read loop before the next chunk is written. On completion Status
 * becomes 1 and "downloadSucc" is sent through Facade, while any exception sets Status to -1 with
 * its message in Error.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Collections.Generic;

using UnityEngine;

public class HTTPDownLoad
{
	private string savePath;
	private string url;
	private int timeout;
	private Thread thread;

	private bool isStop;

	public float Progress { get; private set; }
	public int Status { get; private set; }
	public string Error { get; set; }
	public long TotalLength { get; private set; }

	public HTTPDownLoad(string url, string savePath, int timeout)
	{
		this.savePath = savePath;
		this.url = url;
		this.timeout = timeout;
	}

	public void DownLoad()
	{
		thread = new Thread(StartDownLoad);
		thread.IsBackground = true;
		thread.Start();
	}

	private void StartDownLoad()
	{
		FileStream fileStream = null;
		Stream responseStream = null;
		try
		{
			string path = savePath + "/OTA.bytes";
			if (!File.Exists(path))
			{
				File.Create(path).Dispose();
			}
			fileStream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write);
			long downloadedLength = fileStream.Length;
			TotalLength = GetDownLoadFileSize();
			Debug.LogFormat("fileLen:{0}",TotalLength);
			// A file already at least as long as the remote size is treated as finished without
			// any request.
			if (downloadedLength < TotalLength)
			{
				fileStream.Seek(downloadedLength, SeekOrigin.Begin);

				HttpWebRequest httpWebRequest = WebRequest.Create(url) as HttpWebRequest;
				httpWebRequest.AddRange(downloadedLength);
				httpWebRequest.Timeout = timeout;

				HttpWebResponse httpWebResponse = httpWebRequest.GetResponse() as HttpWebResponse;
				if (httpWebResponse.StatusCode != HttpStatusCode.PartialContent)
				{
					// The range was ignored: the whole file comes again.
					downloadedLength = 0;
					fileStream.SetLength(0);
				}
				responseStream = httpWebResponse.GetResponseStream();
				if (responseStream.CanTimeout)
				{
					responseStream.ReadTimeout = timeout;
				}

				byte[] buffer = new byte[4096];
				int readLength = -1;
				while ((readLength = responseStream.Read(buffer, 0, buffer.Length)) > 0)
				{
					if (isStop)
					{
						break;
					}
					fileStream.Write(buffer, 0, readLength);
					downloadedLength += readLength;
					// Progress counts bytes resumed plus bytes received, for example 3000 bytes on
					// disk plus one 4096-byte chunk of a 10000-byte file gives 0.7096.
					Progress = downloadedLength * 1f / TotalLength;
				}
				responseStream.Close();
				responseStream.Dispose();
			}
			else
			{
				Progress = 1f;
			}
			fileStream.Close();
			fileStream.Dispose();

			// A stopped or short transfer leaves Progress below 1, so Status stays 0 and no
			// success message is sent.
			if (Progress == 1f)
			{
				Status = 1;
				Debug.Log("download finish");
				Facade.Instance.SendMessageCommand("downloadSucc", null);
			}
			
		}
		catch (Exception ex)
		{
			Error = ex.Message;
			Status = -1;
		}
		finally
		{
			// The finally block also closes both streams when an exception skipped the normal
			// close calls.
			if (responseStream != null)
			{
				responseStream.Close();
			}
			if (fileStream != null)
			{
				fileStream.Close();
			}
		}
	}

	public long GetDownLoadFileSize()
	{
		HttpWebRequest httpWebRequest = WebRequest.Create(url) as HttpWebRequest;
		httpWebRequest.Method = "HEAD";
		httpWebRequest.Timeout = timeout;
		using (HttpWebResponse httpWebResponse = httpWebRequest.GetResponse() as HttpWebResponse)
		{
			return httpWebResponse.ContentLength;
		}
	}

	public void Close()
	{
		isStop = true;
	}
}
