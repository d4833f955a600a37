/*
 * Drives a settings popup whose buttons send BLE commands, go back to the start scene, or run a
 * firmware update. The update button sends a BLE command, and a later "version" message leads to
 * an HTTP check; if that check returns a download URL, the file is saved into persistent storage.
 * A "downloadSucc" message restarts the StartOta coroutine, which streams OTA.bytes to the device
 * in 16-byte packets and then a length-and-CRC packet. The coroutine paces itself on flags in
 * InternalMsgManager that the BLE side sets. A "StopOta" message ends the coroutine, shows
 * completion and deletes the file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UISetting : UIBaseWindow
{
	/// <summary>
	/// messageList is filled here, before Awake, so ShowWindow and both hide methods register and
	/// remove the same three message names.
	/// </summary>
	public UISetting()
	{
		messageList = new List<string>(){
			"version",
			"downloadSucc",
			"StopOta",
		};
	}
	/// <summary>
	/// Firmware bytes per OTA packet; with the 4-byte header a packet fills the 20-byte buffer
	/// exactly.
	/// </summary>
	private const int PACKDATA_LEN = 16;
	/// <summary>
	/// Set by the last toggle turned on in OnToggleChange, and read by the level-up button; it
	/// stays 0 until a toggle fires.
	/// </summary>
	int type;
	int level;
	GameObject btnBack;
	GameObject btnLevelUp;
	GameObject btnReconnect;
	GameObject btnFirmwareUpdate;
	GameObject btnBackToLogin;
	UILabel desc;
	UIProgressBar proBar;
	GameObject content;
	GameObject proObj;
	GameObject btnCancel;
	bool upFirmWare;
	List<string> messageList;
	/// <summary>
	/// InitWindowData runs first so windowID and windowData are set before the child lookups; all
	/// lookup paths are relative to this window's own object.
	/// </summary>
	public override void InitWindowOnAwake ()
	{
		base.InitWindowOnAwake ();
		InitWindowData ();
		btnBack = GameUtility.FindDeepChild (this.gameObject,"Pan/content/btnBack").gameObject;
		btnBackToLogin = GameUtility.FindDeepChild(this.gameObject,"Pan/content/btnBackToLogin").gameObject;
		btnLevelUp = GameUtility.FindDeepChild (this.gameObject,"Pan/content/btnLevelAdd").gameObject;
		btnReconnect = GameUtility.FindDeepChild (this.gameObject,"Pan/content/btnReconnect").gameObject;
		btnFirmwareUpdate = GameUtility.FindDeepChild (this.gameObject,"Pan/content/btnFirmwareUpdate").gameObject;
		desc = GameUtility.FindDeepChild<UILabel>(this.gameObject,"Pan/updateProgress/desc");
		proBar = GameUtility.FindDeepChild<UIProgressBar>(this.gameObject,"Pan/updateProgress/proBar");
		content = GameUtility.FindDeepChild(this.gameObject,"Pan/content").gameObject;
		proObj = GameUtility.FindDeepChild(this.gameObject,"Pan/updateProgress").gameObject;
		btnCancel = GameUtility.FindDeepChild(this.gameObject,"Pan/updateProgress/btnCancel").gameObject;
		UIEventListener.Get (btnBack).onClick = delegate (GameObject obj) {
			UIManager.GetInstance().ReturnWindow();
		};
		// The reconnect handler below does the same thing. It drops the BLE link and loads
		// StartScene, and only in the load callback resets the connection state, clears the
		// current player, UI and sound, shows the save window and sends "Disconnect".
		UIEventListener.Get (btnBackToLogin).onClick = delegate(GameObject obj) {
			PlatformTools.DisconnectBle();
			GameManager.Instance.LoadGameScene("StartScene", delegate {
				InternalMsgManager.instance.ble_connect_state = InternalMsgManager.BleConnectState.DISCONNECTED;
				GameData.curPlayer = null;
				UIManager.GetInstance().CleanUp();
				SoundManager.instance.StopAllSound();
				UIManager.GetInstance().ShowWindow(WindowID.WindowID_Save, null);
				Facade.Instance.SendMessageCommand("Disconnect",null);
			});
		};
		// Reads the current level for the selected type and sends a command carrying five more as
		// two hex digits; for example, level 12 becomes 17, which is sent as "11".
		UIEventListener.Get (btnLevelUp).onClick = delegate(GameObject obj) {
			level = GameData.curPlayer.mPet.GetLvByType(type);
			level = level + 5;
			string content = "55" + "2101" + string.Format("{0:X2}",level) + 0.ToString().PadRight(24, '0');
			PlatformTools.StartSendBLECommand(content);
		};
		UIEventListener.Get (btnReconnect).onClick = delegate(GameObject obj) {
			PlatformTools.DisconnectBle();
			GameManager.Instance.LoadGameScene("StartScene", delegate {
				InternalMsgManager.instance.ble_connect_state = InternalMsgManager.BleConnectState.DISCONNECTED;
				GameData.curPlayer = null;
				UIManager.GetInstance().CleanUp();
				SoundManager.instance.StopAllSound();
				UIManager.GetInstance().ShowWindow(WindowID.WindowID_Save, null);
				Facade.Instance.SendMessageCommand("Disconnect",null);
			});
		};
		// Swaps to the progress panel and sends a fixed 40-character hex command; the HTTP check
		// only starts when OnMessage receives "version".
		UIEventListener.Get (btnFirmwareUpdate).onClick = delegate(GameObject obj) {
			proObj.SetActive(true);
			content.SetActive(false);
			desc.text = "正在获取最新固件";
			proBar.value = 0;
			string command = "55090000".PadRight(40,'0');
			PlatformTools.StartSendBLECommand(command);
		};
		// Closes any running download and clears downFileEvent, so DownLoadFile accepts a new
		// request. Stopping by name works because StartOta is always started by name.
		UIEventListener.Get (btnCancel).onClick = delegate(GameObject obj) {
			proObj.SetActive(false);
			content.SetActive(true);
			if (download!=null){
				download.Close();
			}
			if (downFileEvent!=null) {
				downFileEvent = null;
			}
			StopCoroutine("StartOta");
		};
	}

	/// <summary>
	/// Posts the device's version with "1." in front; the server address comes from an environment
	/// variable, or a built-in default if it is not set. The text reply means failure if it is
	/// null, empty or "error", and "already current" if it is "false"; anything else is used as the
	/// download URL.
	/// </summary>
	void CheckUpdate(string version) {
		Dictionary<string,object> _dic = new Dictionary<string, object>();
		_dic.Add("action","check_update_firmware");
		_dic.Add("firmware_version","1."+version);
		HttpHelper.Request(Environment.GetEnvironmentVariable("FIRMWARE_SERVER_URL") ?? "http://203.0.113.188:6909/firmware/adminfunc.php",
				MethodTypeInfo.POST,_dic ,
				delegate(System.Object obj){
					if (obj == null || obj.ToString() == string.Empty || obj.ToString() == "error")
					{
						UIManager.GetInstance().ShowMessageBox("获取最新固件版本失败","OK",delegate(GameObject o) {
							UIManager.GetInstance().CloseMessageBox();
						},Vector3.zero,NGUIText.Alignment.Center);
					}
					else if (obj.ToString() == "false") {
						UIManager.GetInstance().ShowMessageBox("该固件已经是最新版本","OK",delegate(GameObject o) {
							UIManager.GetInstance().CloseMessageBox();
						},Vector3.zero,NGUIText.Alignment.Center);
					}
					else{
						string url = obj.ToString();
						// Saves into persistentDataPath, the same folder from which StartOta reads
						// OTA.bytes.
						DownLoadFile(url,Application.persistentDataPath,null);
					}
					
					Debug.Log(obj);
				},
				ResponseTypeInfo.TEXT
		);
	}

	/// <summary>
	/// A non-null downFileEvent marks a download in progress and makes DownLoadFile refuse new
	/// ones.
	/// </summary>
	HTTPDownLoad download;
	VoidDelegate downFileEvent;
	/// <summary>
	/// Returns null while another download is marked. Otherwise it starts an HTTPDownLoad and
	/// stores a delegate that runs the callback and clears itself once the download's Status is
	/// non-zero.
	/// </summary>
	public HTTPDownLoad DownLoadFile(string url, string savePath,System.Action callback = null)
	{
		if (downFileEvent!=null)
		{
			Debug.Log("其他文件正在下载");
			return null;
		}

		download = new HTTPDownLoad(url, savePath, 5000);
		download.DownLoad();
		downFileEvent = delegate {
			Debug.Log("downFileEvent Call");
			callback();
			Debug.Log("down load call back call");
			if (download.Status != 0)
			{
				downFileEvent = null;
			}
		};
		return download;
	}
	public override void InitWindowData ()
	{
		base.InitWindowData ();
		windowID = WindowID.WindowID_Setting;
		windowData.showMode = UIWindowShowMode.NeedBack;
		windowData.windowType = UIWindowType.PopUp;
		windowData.colliderMode = UIWindowColliderMode.WithBg;
	}

	public override void OnMessage (IMessage message)
	{
		base.OnMessage (message);
		switch (message.Name) {
		case "version":
			CheckUpdate(message.Body.ToString());
			break;
		// Clears the in-progress marker once the download reports a non-zero status. It then stops
		// any running StartOta before starting it again, so a repeated message restarts the
		// transfer instead of adding a second copy.
		case "downloadSucc":
			if (downFileEvent != null&& download.Status != 0)
			{
				downFileEvent = null;
			}
			StopCoroutine("StartOta");
			Debug.Log("DOWNfILE EVENT OVER");
			StartCoroutine("StartOta");
			break;
		// Stops sending, shows success with a full bar, and swaps back to the main panel after a
		// one-second delay.
		case "StopOta":
			StopCoroutine("StartOta");
			desc.text = "固件更新成功";
			proBar.value = 1;
			StartCoroutine(GameUtility.DelayToInvokeDo(delegate {
				content.SetActive(true);
				proObj.SetActive(false);
			},1.0f));
			// Flashed: the next update must not take this file for its own finished download.
			System.IO.File.Delete(Application.persistentDataPath + "/OTA.bytes");
			break;
		default:
			break;
		}
	}
	/// <summary>
	/// pknum is the one-byte packet number in each header, totalPkNum is the expected packet count
	/// used for progress, and currentSendNum counts the packets sent so far.
	/// </summary>
	int pknum;
	long totalPkNum;
	int currentSendNum;
	/// <summary>
	/// Resets the shared OTA flags. If OTA.bytes exists, it waits, opens the file, sends a start
	/// command and waits for bleInitSucc. Then it loops every 0.03 s on
	/// InternalMsgManager.ota_status: in FW_DATA it sends a packet, in FW_CRC it sends the length
	/// and checksum, and in any other state it idles until the status changes.
	/// </summary>
	IEnumerator StartOta(){
		InternalMsgManager.instance.isLastPkg = false;
		InternalMsgManager.instance.waitForConfirm = false;
		InternalMsgManager.instance.otaSendSucc = false;
		byte[] data = new byte[20];
		pknum = 0;
		currentSendNum = 0;
		float waitTime = 0;
		string path = Application.persistentDataPath + "/OTA.bytes";
		if (!System.IO.File.Exists(path))
		{
			UIManager.GetInstance().ShowMessageBox("更新文件缺失","OK",delegate(GameObject o) {
				UIManager.GetInstance().CloseMessageBox();
			},Vector3.zero,NGUIText.Alignment.Center);
			StopCoroutine("StartOta");
		}
		else{
			yield return new WaitForSeconds(2.0f);
			Debug.Log("ota start");
			int size = 0;
			bool isFileOpen = false;
			System.IO.FileStream fs = System.IO.File.OpenRead(path);
			// Always counts one extra packet: a 40-byte file gives 40/16 + 1 = 3 packets, and a
			// 32-byte file also gives 3, because the third read returns 0 bytes and is sent as an
			// all-zero packet.
			totalPkNum = fs.Length / PACKDATA_LEN + 1;
			isFileOpen = true;
			yield return new WaitForSeconds(3.0f);
			PlatformTools.StartSendBLECommand("5530".PadRight(32,'0'));
			// Waits one frame at a time until the BLE side reports bleInitSucc.
			while (!InternalMsgManager.instance.bleInitSucc) {
				yield return null;
			}
			InternalMsgManager.instance.ota_status = InternalMsgManager.OTAStatus.FW_DATA;
			while (true) {
			if (InternalMsgManager.instance.ota_status == InternalMsgManager.OTAStatus.FW_DATA) {
				//interupt 
				if (InternalMsgManager.instance.otaBreak) {
					// Resume after an interruption. The file is reopened if needed, it seeks to
					// mLastBreakPos, and the packet number is that offset / 16 % 256; for example,
					// offset 4112 gives 257 % 256 = 1. One packet is resent, and status NONE makes
					// the loop wait for the next state.
					InternalMsgManager.instance.otaBreak = false;
					InternalMsgManager.instance.isLastPkg = false;
					if (!isFileOpen){
						fs = System.IO.File.OpenRead(path);
						isFileOpen = true;
					}
					pknum = InternalMsgManager.instance.mLastBreakPos / PACKDATA_LEN % 256;
					fs.Seek(InternalMsgManager.instance.mLastBreakPos,System.IO.SeekOrigin.Begin);
					if (pknum > 0xff)
					{
						pknum = 0;
					}
					// Packet layout: three fixed bytes, the packet number, then 16 data bytes,
					// sent as uppercase hex without dashes (40 characters).
					data[0] = 0x55;
					data[1] = 0x31;
					data[2] = 0x11;
					data[3] = (byte)pknum;
					
					size = fs.Read(data, 4, PACKDATA_LEN); 
					if( size < 0 ) 
					{
						UIManager.GetInstance().ShowMessageBox("读取长度出错",2.0f);
						break; 
					}
					// A short read means the end of the file: the rest of the data area is zeroed
					// so the previous packet's bytes are not resent, and the stream is closed.
					if( size < PACKDATA_LEN)
					{				
						for (int i=0;i<PACKDATA_LEN - size;i++){
							data[4 + size + i] = 0;
						}
						fs.Close ();
						fs.Dispose ();
						isFileOpen = false;
					}
					InternalMsgManager.instance.ota_status = InternalMsgManager.OTAStatus.NONE;
					PlatformTools.StartSendBLECommand(System.BitConverter.ToString(data).Replace("-", string.Empty));
					continue;
				}
				if(pknum > 0xff)
				{
					pknum = 0;
				}
				data[0] = 0x55;
				data[1] = 0x31;
				data[2] = 0x11;
				data[3] = (byte)pknum;
				
				size = fs.Read(data, 4, PACKDATA_LEN); 
				if( size < 0 ) 
				{
						UIManager.GetInstance().ShowMessageBox("读取长度出错",2.0f);
						break;// read file error 

				}
				// The first short read marks the last packet and switches the status to FW_CRC;
				// isLastPkg stops this from happening twice.
				if( size < PACKDATA_LEN && !InternalMsgManager.instance.isLastPkg)
				{
					InternalMsgManager.instance.isLastPkg = true;
					for (int i=0;i<PACKDATA_LEN - size;i++){
						data[4 + size + i] = 0;
					}
					fs.Close ();
					fs.Dispose ();
					isFileOpen = false;
					InternalMsgManager.instance.ota_status = InternalMsgManager.OTAStatus.FW_CRC;	
				} 
				PlatformTools.StartSendBLECommand(System.BitConverter.ToString(data).Replace("-", string.Empty));
				pknum++;
				currentSendNum ++;
				InternalMsgManager.instance.waitForConfirm = true;
				// Progress is sent packets over totalPkNum; for example, 2 of 3 shows 66%, because
				// the int cast truncates 66.6.
				desc.text = "恰比固件更新中......"+(int)((float)currentSendNum / (float)totalPkNum * 100.0f)+"%";
				proBar.value = (float)currentSendNum / (float)totalPkNum;
				// The normal exit: the BLE side has set otaSendSucc after the last packet was
				// sent.
				if (InternalMsgManager.instance.otaSendSucc && InternalMsgManager.instance.isLastPkg) {
					break;
				}
			} else if (InternalMsgManager.instance.ota_status == InternalMsgManager.OTAStatus.FW_CRC) {
				//start CRC32 compute
				byte[] pdata = new byte[20];
				// The stream was closed after the last packet, so it is reopened to read the whole
				// file.
				if (!isFileOpen){
					fs = System.IO.File.Open(path, System.IO.FileMode.Open);
					isFileOpen = true;
				}
				long flen = fs.Length;
				// Rounds the length up to whole 16-byte blocks and always adds one block: 40 bytes
				// gives 48, and 32 also gives 48. The zeroed tail makes the CRC cover exactly the
				// padded bytes that were sent.
				long caclen = (flen/PACKDATA_LEN+1)*PACKDATA_LEN;
				byte[] pbuf = new byte[caclen];
				fs.Seek(0,System.IO.SeekOrigin.Begin);
				fs.Read(pbuf, 0, (int)flen);
				fs.Close ();
				isFileOpen = false;
				for (int i=0;i<caclen - flen;i++)
					pbuf[flen + i] = 0;
				Crc32 crc = new Crc32();		
				uint crc32 = crc.ComputeChecksum(pbuf);
				pdata[0] = 0x55;
				pdata[1] = 0x32;
				pdata[2] = 0x08;
				// Length and CRC are written big-endian, four bytes each, after the three-byte
				// header; the hex string is then padded with zeros to 40 characters.
				pdata[3] = (byte)(caclen >> 24);//len
				pdata[4] = (byte)(caclen >> 16);
				pdata[5] = (byte)(caclen >> 8);
				pdata[6] = (byte)(caclen >> 0);
				pdata[7] = (byte)(crc32 >> 24);//crc
				pdata[8] = (byte)(crc32 >> 16);
				pdata[9] = (byte)(crc32 >> 8);
				pdata[10] = (byte)(crc32 >> 0);
				PlatformTools.StartSendBLECommand(System.BitConverter.ToString(pdata).Replace("-", string.Empty).PadRight(40,'0'));
				System.Array.Clear(pdata,0,pdata.Length);
				InternalMsgManager.instance.ota_status = InternalMsgManager.OTAStatus.NONE;
			}
			else 
			{
				yield return null;
			}
			yield return new WaitForSeconds(0.03f);
		}
		fs.Dispose();
		fs.Close ();
		}
		yield return 0;
	}

	/// <summary>
	/// Builds and sends the same length-and-CRC packet as the FW_CRC branch of StartOta in one
	/// pass, and logs the checksum in hex.
	/// </summary>
	IEnumerator StartCrc(){
		string path = Application.persistentDataPath + "/OTA.bytes";
		byte[] data = new byte[20];
		System.IO.FileStream fs = System.IO.File.Open (path, System.IO.FileMode.Open);
		long flen = fs.Length;
		long caclen = (flen/PACKDATA_LEN+1)*PACKDATA_LEN;
		byte[] pbuf = new byte[caclen];
		fs.Read (pbuf, 0, (int)flen);
		for (int i=0;i<caclen - flen;i++)
			pbuf[flen + i] = 0;
		Crc32 crc = new Crc32 ();
		uint crc32 = crc.ComputeChecksum (pbuf);
		Debug.Log (crc32.ToString ("x"));
		data [0] = 0x55;
		data [1] = 0x32;
		data [2] = 0x08;
		data [3] = (byte)(caclen >> 24);//len
		data [4] = (byte)(caclen >> 16);
		data [5] = (byte)(caclen >> 8);
		data [6] = (byte)(caclen >> 0);
		data [7] = (byte)(crc32 >> 24);//crc
		data [8] = (byte)(crc32 >> 16);
		data [9] = (byte)(crc32 >> 8);
		data [10] = (byte)(crc32 >> 0);
		PlatformTools.StartSendBLECommand (System.BitConverter.ToString (data).Replace ("-", string.Empty).PadRight (40, '0'));

		yield return 0;
	}
	/// <summary>
	/// Each show returns to the main panel and registers for the three messages; the two hide
	/// methods below remove that registration.
	/// </summary>
	public override void ShowWindow ()
	{
		base.ShowWindow ();
		content.SetActive(true);
		proObj.SetActive(false);
		upFirmWare = false;
		RegisterMessage (this, messageList);
		SoundManager.instance.PlayingBackMusic(SoundManager.BgmType.BGM_SETTING);
	}

	/// <summary>
	/// Only a toggle turning on does anything. Its object name must parse as an integer; that
	/// number becomes type and is sent as two hex digits, so name "3" gives "03".
	/// </summary>
	public void OnToggleChange()
	{
		if (UIToggle.current.value) {
			type = int.Parse(UIToggle.current.name);
			Debug.Log(string.Format("{0:X2}",1223));
			string content = "552002" + "00" + string.Format("{0:X2}",type) + "01".PadRight(22, '0');
			PlatformTools.StartSendBLECommand(content);
			Debug.Log(UIToggle.current.name);
		}
	}
	public override void HideWindowDirectly ()
	{
		base.HideWindowDirectly ();
		RemoveMessage (this, messageList);
	}
	public override void HideWindow (Action action = null)
	{
		base.HideWindow (action);
		RemoveMessage (this, messageList);
	}

	/// <summary>
	/// Signature of downFileEvent.
	/// </summary>
	private delegate void VoidDelegate();





}
