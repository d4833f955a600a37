/*
 * Holds the game's state in static fields and saves it to, and loads it from, files under the
 * app's persistent data path using BinaryFormatter. A list of SaveData records, written to a file
 * named "data", indexes the slots. Each slot's Player, which owns a Pet, goes in its own file
 * named from its data type and slot number. Init must run first to set savePath; CheckData then
 * loads the index, Load uses curSlot to find the slot's record and deserialize curPlayer, and Save
 * or RecordData write it back on a Loom background thread. Energy helpers turn action points into
 * egg energy using level-based ratios from ConfigData.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using Debug = UnityEngine.Debug;

static public class GameData
{
	/// <summary>
	/// One entry of the slot index: the slot number, data type, icon, name and creation time. Its
	/// data type and slot together pick the per-slot file name.
	/// </summary>
	[Serializable]
	public class SaveData : ISerializable
	{
		/// <summary>
		/// Kept as an int so it is written under "dataType" as a plain integer; the dataType
		/// property casts it back to the enum.
		/// </summary>
		int _dataType = (int)DataType.Rich;

		public int slot;
		public DataType dataType { get { return (DataType)_dataType; } }
		public int icon;
		public string name;
		public DateTime creationTime = DateTime.Now;

		public SaveData(int slot, DataType dataType, int icon, string name, DateTime time)
		{
			this.slot = slot;
			this.icon = icon;
			this.name = name;
			this._dataType = (int)dataType;
			this.creationTime = time;
		}

		/// <summary>
		/// Deserialization constructor. A key that is missing from the file is logged by
		/// SerializationMethod and leaves the field at its initializer value, such as Rich or the
		/// time of loading.
		/// </summary>
		SaveData(SerializationInfo info, StreamingContext context)
		{
			SerializationMethod.Get("slot", ref slot, info);
			SerializationMethod.Get("icon", ref icon, info);
			SerializationMethod.Get("name", ref name, info);
			SerializationMethod.Get("dataType", ref _dataType, info);
			SerializationMethod.Get("creationTime", ref creationTime, info);
		}

		/// <summary>
		/// Keys must match the names read in the constructor above; order does not matter because
		/// SerializationInfo looks values up by name.
		/// </summary>
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("icon", icon);
			info.AddValue("name", name);
			info.AddValue("slot", slot);
			info.AddValue("dataType", _dataType);
			info.AddValue("creationTime", creationTime);
		}
	}

	/// <summary>
	/// The numeric value appears in per-slot file names, so Rich in slot 2 is stored as "t1s2"
	/// under savePath.
	/// </summary>
	public enum DataType
	{
		Rich = 1,
		Poor = 2,
	}

	/// <summary>
	/// Set by Load and Save: NotExist when the slot file is absent, Broken when deserializing it
	/// throws.
	/// </summary>
	public enum DataState
	{
		Normal = 0,
		NotExist = 1,
		Broken = 2,
	}

	//宠物的金钱与状态数值
	[Serializable]
	public class Player : ISerializable
	{
		/// <summary>
		/// Field initializers run before the serialization constructor, so any key absent from an
		/// older save keeps these defaults.
		/// </summary>
		int _dataType = (int)DataType.Rich;

		/// <summary>
		/// A new Player starts with 1000 coins.
		/// </summary>
		public int coin = 1000;
		public DataType dataType { get { return (DataType)_dataType; } }

		//Food
		List<int> stapleFood = new List<int>();
		/// <summary>
		/// The five food lists are private and reached through GetFoodByType with types 1 to 5; the
		/// unlockable lists work the same way through GetUnlockFoodByType.
		/// </summary>
		List<int> fruit = new List<int>();
		List<int> drink = new List<int>();
		List<int> dessert = new List<int>();
		List<int> special = new List<int>();

		//可解锁食物
		List<int> unlckSfood = new List<int>();
		List<int> unlckFrut = new List<int>();
		List<int> unlckDrink = new List<int>();
		List<int> unlckDesrt = new List<int>();
		List<int> unlckSpl = new List<int>();

		//bath
		public List<int> bathItemList = new List<int>();
		//可解锁计费项目
		public List<int> unlckBathItemList = new List<int> ();

		//bag
		public List<int> bagCollections = new List<int> ();

		// pet data
		public Pet mPet = new Pet();

		// eggs list
		public List<int> eggList = new List<int>();

		/// <summary>
		/// Save(int) overwrites this with the current time just before serializing.
		/// </summary>
		public DateTime OfflineTime = DateTime.Now;

		/// <summary>
		/// Four entries; a save without this key keeps a fresh all-zero array.
		/// </summary>
		public int[] isWatchingTutoriaArr = new int[4];

		//已经完成的训练
		public List<int> finishedTrainings = new List<int>();
		

		/// <summary>
		/// These cooldowns are neither written nor read by GetObjectData or the serialization
		/// constructor, so they are 0 after every load.
		/// </summary>
		public int feedCD;
		public int bathCD;
		public int toiletCD;
		public int cureCD;

		/// <summary>
		/// Sets only the data type; all lists start empty and mPet gets a default Pet.
		/// </summary>
		public Player(DataType dataType)
		{
			this._dataType = (int)dataType;
		}

		/// <summary>
		/// The generic SerializationMethod.Get overload handles the lists, the array, Pet and
		/// DateTime; the int overload handles coin and dataType.
		/// </summary>
		Player(SerializationInfo info, StreamingContext context)
		{
			SerializationMethod.Get("coin", ref coin, info);
			SerializationMethod.Get("dataType", ref _dataType, info);
			SerializationMethod.Get("stapleFood", ref stapleFood, info);
			SerializationMethod.Get("fruit", ref fruit, info);
			SerializationMethod.Get("drink", ref drink, info);
			SerializationMethod.Get("dessert", ref dessert, info);
			SerializationMethod.Get("special", ref special, info);

			SerializationMethod.Get("unlckSfood", ref unlckSfood, info);
			SerializationMethod.Get("unlckFrut", ref unlckFrut, info);
			SerializationMethod.Get("unlckDrink", ref unlckDrink, info);
			SerializationMethod.Get("unlckDesrt", ref unlckDesrt, info);
			SerializationMethod.Get("unlckSpl", ref unlckSpl, info);

			SerializationMethod.Get("pet", ref mPet, info);

			SerializationMethod.Get ("bathItemList", ref bathItemList, info);
			SerializationMethod.Get ("unlckBathItemList", ref unlckBathItemList, info);

			SerializationMethod.Get ("bagCollections", ref bagCollections, info);
			SerializationMethod.Get ("eggList", ref eggList, info);
			SerializationMethod.Get ("OfflineTime", ref OfflineTime, info);
			SerializationMethod.Get ("isWatchingTutoriaArr", ref isWatchingTutoriaArr, info);
			SerializationMethod.Get ("finishedTrainings", ref finishedTrainings, info);
		}

		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("coin", coin);
			info.AddValue("dataType", _dataType);

			info.AddValue("stapleFood", stapleFood);
			info.AddValue("fruit", fruit);
			info.AddValue("drink", drink);
			info.AddValue("dessert", dessert);
			info.AddValue("special", special);

			info.AddValue("unlckSfood", unlckSfood);
			info.AddValue("unlckFrut", unlckFrut);
			info.AddValue("unlckDrink", unlckDrink);
			info.AddValue("unlckDesrt", unlckDesrt);
			info.AddValue("unlckSpl", unlckSpl);

			// Written with the pet's runtime type and read back as Pet under the same "pet" key.
			info.AddValue("pet", mPet, mPet.GetType ());

			info.AddValue("bathItemList", bathItemList);
			info.AddValue("unlckBathItemList", unlckBathItemList);

			info.AddValue("bagCollections", bagCollections);
			info.AddValue("eggList", eggList);
			info.AddValue("OfflineTime", OfflineTime);
			info.AddValue("isWatchingTutoriaArr", isWatchingTutoriaArr);
			info.AddValue("finishedTrainings", finishedTrainings);
		}

		//通过用餐种类获得食物
		public List<int> GetFoodByType(int type)
		{
			// Returns the stored list itself rather than a copy, so a caller's changes land in the
			// saved data; any type outside 1 to 5 gives null.
			switch (type) 
			{
			case 1:
				return stapleFood;
			case 2:
				return fruit;
			case 3:
				return drink;
			case 4:
				return dessert;
			case 5:
				return special;
			default:
				return null;
			}
		}

		//通过用餐种类获得可解锁食物
		public List<int> GetUnlockFoodByType(int type)
		{
			// Same mapping as GetFoodByType, 1 to 5, but over the unlockable lists; other types
			// give null.
			switch (type) 
			{
			case 1:
				return unlckSfood;
			case 2:
				return unlckFrut;
			case 3:
				return unlckDrink;
			case 4:
				return unlckDesrt;
			case 5:
				return unlckSpl;
			default:
				return null;
			}
		}
	}

	//食物单项的名称与价格
	[Serializable]
	public class FoodItem : ISerializable
	{
		public string name = "食物";
		public int cost;
		public int mainType = 1;//1 2 3 4 5 主种类
		public int subType = 1;//1 2 3 4 五个

		public FoodItem()
		{

		}

		FoodItem(SerializationInfo info, StreamingContext context)
		{
			// Unlike the other classes, this reads keys directly with info.GetString and GetInt32,
			// so a missing key throws instead of keeping the default.
			this.name = info.GetString("name");
			this.cost = info.GetInt32("cost");
			this.mainType = info.GetInt32("mainType");
			this.subType = info.GetInt32("subType");
		}

		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("name", name);
			info.AddValue("cost", cost);
			info.AddValue("mainType",mainType);
			info.AddValue ("subType", subType);
		}
	}

	//Pet data
	#region "Pet data"
	[Serializable]
	public class Pet : ISerializable
	{
		/// <summary>
		/// Personality levels start at 1, ctp and ctPoints hold five zeros, and energyList and
		/// trainList hold four zeros each; SaveEnergy indexes energyList by (int)FunType minus 1.
		/// </summary>
		public Pet()
		{
			this.petUid = string.Empty;
			this.name = "hahaha";
			this.babyLv = 1;
			outgoingLv = 1;
			nobleLv = 1;
			naughtyLv = 1;
			talktiveLv = 1;

			this.ctp = new int[5];

			List<int> tmpCt = new List<int>();
			tmpCt.Add(0);
			tmpCt.Add(0);
			tmpCt.Add(0);
			tmpCt.Add(0);
			tmpCt.Add(0);
			this.ctPoints = tmpCt;

			List<int> energylist = new List<int>();
			energylist.Add(0);
			energylist.Add(0);
			energylist.Add(0);
			energylist.Add(0);
			this.energyList = energylist;

			List<int> trainlist = new List<int>();
			trainlist.Add (0);
			trainlist.Add (0);
			trainlist.Add (0);
			trainlist.Add (0);
			this.trainList = trainlist;
		}
		
		Pet(SerializationInfo info, StreamingContext context)
		{
			// Repeats the default setup before reading, so any key absent from the file keeps
			// these values. trainList is never written or read, so it is always four zeros after a
			// load.
			this.petUid = string.Empty;
			this.name = "hahaha";
			this.babyLv = 1;
			outgoingLv = 1;
			nobleLv = 1;
			naughtyLv = 1;
			talktiveLv = 1;

			this.ctp = new int[5];
			
			List<int> tmpCt = new List<int>();
			tmpCt.Add(0);
			tmpCt.Add(0);
			tmpCt.Add(0);
			tmpCt.Add(0);
			tmpCt.Add(0);
			this.ctPoints = tmpCt;
			
			List<int> energylist = new List<int>();
			energylist.Add(0);
			energylist.Add(0);
			energylist.Add(0);
			energylist.Add(0);
			this.energyList = energylist;

			List<int> trainlist = new List<int>();
			trainlist.Add (0);
			trainlist.Add (0);
			trainlist.Add (0);
			trainlist.Add (0);
			this.trainList = trainlist;

			// iconID, charType, sickID, eggEnergy and eggHatchedCnt have no explicit default here
			// and stay 0 if their keys are missing.
			SerializationMethod.Get("petUid", ref petUid, info);
			SerializationMethod.Get("name", ref name, info);
			SerializationMethod.Get("iconID", ref iconID, info);
			SerializationMethod.Get("ctPoint", ref ctPoint, info);
			SerializationMethod.Get("charType", ref charType, info);
			SerializationMethod.Get("sickID", ref sickID, info);			

			SerializationMethod.Get("ctPoints", ref ctPoints, info);
			SerializationMethod.Get("ctp", ref ctp, info);
			SerializationMethod.Get("energyList", ref energyList, info);
			SerializationMethod.Get("eggEnergy", ref eggEnergy, info);
			SerializationMethod.Get("eggHatchedCnt", ref eggHatchedCnt, info);

			SerializationMethod.Get("babyLv", ref babyLv, info);
			SerializationMethod.Get("outgoingLv", ref outgoingLv, info);
			SerializationMethod.Get("nobleLv", ref nobleLv, info);
			SerializationMethod.Get("naughtyLv", ref naughtyLv, info);
			SerializationMethod.Get("talktiveLv", ref talktiveLv, info);
		}


		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("petUid", petUid);
			info.AddValue("name", name);
			info.AddValue("iconID", iconID);
			info.AddValue("charType", charType);
			info.AddValue("ctPoint", ctPoint);//all point
			info.AddValue("ctPoints", ctPoints);//point List
			info.AddValue ("sickID", sickID);

			info.AddValue("ctp", ctp);
			info.AddValue("energyList", energyList);
			info.AddValue("eggEnergy", eggEnergy);
			info.AddValue("eggHatchedCnt", eggHatchedCnt);

			info.AddValue("babyLv", babyLv);
			info.AddValue("outgoingLv", outgoingLv);
			info.AddValue("nobleLv", nobleLv);
			info.AddValue("naughtyLv", naughtyLv);
			info.AddValue("talktiveLv", talktiveLv);
		}

		public string petUid;
		public string name;
		public int iconID;

		public int ctPoint;//all point              
		//所属性格
		public int charType;
		int babyLv;
		int outgoingLv;
		int nobleLv;
		int naughtyLv;
		int talktiveLv;
		
		public int sickID;

		int[] ctp;
		public List<int> ctPoints;
		public List<int> energyList;
		public List<int> trainList;
		public int eggEnergy;
		public int eggHatchedCnt;

		public int GetLvByType(int charType)
		{
			// Type 0 always reports level 1 and types 1 to 5 return their own level. Type -1
			// returns the highest of the five, for example levels 2,1,3,1,1 give 3. Any other
			// value gives 0.
			switch (charType) {
			case 0:
				return 1;
			case 1:
				return babyLv;
			case 2:
				return outgoingLv;
			case 3:
				return nobleLv;
			case 4:
				return naughtyLv;
			case 5:
				return talktiveLv;
			case -1:
				return Mathf.Max (babyLv, outgoingLv, nobleLv, naughtyLv, talktiveLv);
			default:
				return 0;
			}
		}

		public void ChangeLv(int charType, int newLv)
		{
			// Types 1 to 5 set the matching level; type 0 and any unknown type change nothing.
			switch (charType) {
			case 1:
				babyLv = newLv;
				break;
			case 2:
				outgoingLv = newLv;
				break;
			case 3:
				nobleLv = newLv;
				break;
			case 4:
				naughtyLv = newLv;
				break;
			case 5:
				talktiveLv = newLv;
				break;
			case 0:
				break;
			}
		}

		public string GetCharName(int charType)
		{
			// Type 0 and any value outside 1 to 5 return the same name.
			switch (charType) {
			case 0:
				return "初始型";
			case 1:
				return "宝宝型";
			case 2:
				return "开朗型";
			case 3:
				return "大小姐型";
			case 4:
				return "顽皮型";
			case 5:
				return "话痨型";
			default:
				return "初始型";
			}
		}
	}
	#endregion

	/// <summary>
	/// These three backing fields live only in memory and reset each run; Load sets headIconId from
	/// the loaded pet's icon.
	/// </summary>
	static int _headIconId = 0;

	static bool _isFirstShowMainWindow = false;

	static bool _isPetConnect = false;

	public static int isFirstLogin
	{
		get {
			// Stored in PlayerPrefs under "FirstLogin" with default 0, so unlike the static flags
			// it survives restarts.
			return PlayerPrefs.GetInt("FirstLogin",0);
		}
		set {
			PlayerPrefs.SetInt("FirstLogin",value);
		}
	}

	public static int headIconId
	{
		get {
			return _headIconId;
		}
		set {
			_headIconId = value;
		}
	}

	public static bool isFirstShowMainWindow
	{
		get {
			return _isFirstShowMainWindow;
		}
		set {
			_isFirstShowMainWindow = value;
		}
	}

	public static bool isPetConnect
	{
		get {
			return _isPetConnect;
		}
		set {
			_isPetConnect = value;
		}
	}


	/// <summary>
	/// curSlot selects both the SaveData entry and the file that Load, Save and RecordData use;
	/// curPlayer is set by Load or by the caller.
	/// </summary>
	public static Player curPlayer;
	public static int curSlot;

	public static DataState dataState = DataState.Normal;
	/// <summary>
	/// The slot index; CheckData replaces it with the list read from the "data" file.
	/// </summary>
	public static List<SaveData> data = new List<SaveData>();
	/// <summary>
	/// Assigned only by Init.
	/// </summary>
	static string savePath;

	public static int preFunValue;
	public static int energyValue;
	public static int preEggEnergyValue;
	public static int eggEnergyValue;

	public static int eggHatchedCnt;

	public static int CheckIsNeedUpdateVersion(string curVersion)
	{
		// Compares curVersion with Config.version part by part. It returns 1 if the app's major or
		// minor part is newer, 2 if only the third part is newer, 3 if the app is older, and 0 if
		// the first three parts match. Example with config "1.2.3": "1.3.0" gives 1, "1.2.5" gives
		// 2, "1.1.9" gives 3. Any fourth part is ignored.
		List<int> corrVersion = GameData.ParseVersionInfo (Config.version);
		List<int> appVersion = GameData.ParseVersionInfo (curVersion);
		if (appVersion [0] > corrVersion [0] ||
		    (appVersion [0] == corrVersion [0] && appVersion [1] > corrVersion [1])) {
			return 1;
		} else if (appVersion [0] == corrVersion [0] && appVersion [1] == corrVersion [1] && appVersion [2] > corrVersion [2]) {
			return 2;
		} else if (appVersion [0] < corrVersion [0] ||
		          (appVersion [0] == corrVersion [0] && appVersion [1] < corrVersion [1]) ||
		          (appVersion [0] == corrVersion [0] && appVersion [1] == corrVersion [1] && appVersion [2] < corrVersion [2])) {
			return 3;
		}
		return 0;
	}

	private static List<int> ParseVersionInfo(string ver)
	{
		List<int> vList = new List<int> ();
		// Each part goes through int.Parse, so a non-numeric part throws FormatException. Short
		// versions are padded with zeros, so "2" becomes 2,0,0.
		string[] tmp = ver.Split ('.');
		for (int i = 0; i < tmp.Length; i++) {
			vList.Add ( int.Parse(tmp[i]) );
		}
		while (vList.Count < 3) {
			vList.Add (0);
		}
		return vList;
	}
	#region "换算系数获取"
	public static int GetChangeTotalValue (UIMain.FunType functionType)
	{
		// Gives the action points needed for one unit of egg energy. It takes the ratio for the
		// action from the EnergyItem at the pet's current personality level. Action types not
		// listed use ratio 1, and if no item exists for that level the ratio stays 0.
		int petLv = curPlayer == null ? 0 : curPlayer.mPet.GetLvByType(curPlayer.mPet.charType);
		int sValue = 0 ;
		ConfigData.EnergyItem tmpItem = ConfigData.instance.GetEnergyItemByLevel (petLv);
		if (tmpItem != null) 
		{
			switch (functionType) 
			{
			case UIMain.FunType.Fun_Bath:
				sValue = tmpItem.bathRatio;
				break;
			case UIMain.FunType.Fun_Feed:
				sValue = tmpItem.foodRatio;
				break;
			case UIMain.FunType.Fun_Cure:
				sValue = tmpItem.cureRatio;
				break;
			case UIMain.FunType.Fun_Toilet:
				sValue = tmpItem.toiletRatio;
				break;
			default :
				sValue = 1 ;
				break;
			}
		}
		// Scales the ratio by 2 and by the pet's highest level; for example bathRatio 5 with a
		// highest level of 3 gives 30.
		return sValue * 2 * curPlayer.mPet.GetLvByType(-1);
	}

	/// <summary>
	/// Gets the total egg energy (maximum value)
	/// </summary>
	public static int GetTotalEggEnergy()
	{
		// Works out to 103 + 22n, where n is eggHatchedCnt, because (n+10)² − (n−1)² = 22n + 99.
		// So 0 hatched eggs gives 103 and 1 gives 125.
		int result = (int)(4 + Mathf.Pow (curPlayer.mPet.eggHatchedCnt + 10, 2) - Mathf.Pow (curPlayer.mPet.eggHatchedCnt - 1, 2)); 
		return result;
	}

	#endregion

	//"移动宠物的能量值"
	public static void SaveEnergy(UIMain.FunType type, int changeValue)
	{
		// The slot in energyList is (int)type minus 1, so only FunType values 1 to 4 fit the
		// four-entry list.
		int tmpValue = curPlayer.mPet.energyList[(int)type-1];

		if (changeValue > 0)
		{
			// Adds the change to the stored remainder and converts whole ratio units into egg
			// energy. Example with ratio 30: stored 10 plus change 50 makes 60, which adds 2 units
			// and leaves remainder 0. If that would reach the total, egg energy is capped at the
			// total and the remainder cleared.
			if ((changeValue + tmpValue) / GetChangeTotalValue(type) + curPlayer.mPet.eggEnergy >= GetTotalEggEnergy())//可以孵化
			{
				curPlayer.mPet.energyList[(int)type-1] = 0;
				curPlayer.mPet.eggEnergy = GetTotalEggEnergy();
			}
			else
			{
				curPlayer.mPet.energyList[(int)type-1] = (changeValue + tmpValue) % GetChangeTotalValue(type);
				curPlayer.mPet.eggEnergy += (changeValue + tmpValue) / GetChangeTotalValue(type);
			}
			
		}
		else if (changeValue < 0)
		{
			// A negative change lowers only the stored remainder, never below 0, and leaves egg
			// energy alone. A zero change skips both branches but still saves.
			if (curPlayer.mPet.energyList[(int)type-1] + changeValue <= 0) 
			{
				curPlayer.mPet.energyList[(int)type-1] = 0;
			} 
			else 
			{
				curPlayer.mPet.energyList[(int)type-1] += changeValue;
			}
		}
		
		//将变化值保存
		GameData.Save(false,null);
	}

	#region "save & load data"
	public static void Save(bool useMask = false, System.Action callBack = null)
	{
		// Shows the waiting window, with an optional mask, and writes on a Loom worker thread.
		// Hiding the window and calling callBack are queued back to the main thread. The slot
		// index file is not rewritten here.
		UIManager.GetInstance ().ShowWindow (WindowID.WindowID_Waiting, new ShowWindowData(useMask));
		Loom.RunAsync(delegate ()
		{
			Save(curSlot);

			Loom.QueueOnMainThread(delegate () 
			{
				UIManager.GetInstance().HideWindow(WindowID.WindowID_Waiting, null);
				if(callBack != null)
				{
					callBack();
				}
			});
		});
	}


	public static void RecordData(System.Action callBack = null)
	{
		//need update slot data on create new character
		UIManager.GetInstance ().ShowWindow (WindowID.WindowID_Waiting, new ShowWindowData(true));
		// Appends an entry for curSlot without removing any existing one for the same slot; Load
		// takes the last matching entry.
		SaveData slotData = new SaveData(curSlot, curPlayer.dataType, curPlayer.mPet.iconID, curPlayer.mPet.name, DateTime.Now);
		data.Add (slotData);

		Loom.RunAsync(delegate () 
		{
			//record slot data
			BinaryFormatter bf = new BinaryFormatter();
			// FileMode.Create truncates the file, so the whole index list is rewritten before the
			// player file is saved.
			Stream s = new FileStream(string.Format("{0}/data", savePath), FileMode.Create, FileAccess.Write);
			bf.Serialize(s, data);
			s.Close();

			Save(curSlot);

			Loom.QueueOnMainThread(delegate () 
			{
				UIManager.GetInstance().HideWindow(WindowID.WindowID_Waiting, null);
				if(callBack != null)
				{
					callBack();
				}
			});
		});
	}

	static void SaveSlot(System.Action callBack = null)
	{
		// Rewrites the index file on a worker thread with no waiting window, then runs callBack on
		// the main thread.
		Loom.RunAsync(delegate () 
		{
			BinaryFormatter bf = new BinaryFormatter();
			Stream s = new FileStream(string.Format("{0}/data", savePath), FileMode.Create, FileAccess.Write);
			bf.Serialize(s, data);
			s.Close();
			
			Loom.QueueOnMainThread(delegate () 
			{
				if(callBack != null)
				{
					callBack();
				}
			});
		});
	}

	static void Save(int slot)
	{
		// Synchronous write of curPlayer to "t{type}s{slot}"; Save and RecordData call it from
		// their worker threads.
		Stopwatch sw = new Stopwatch();
		sw.Start();

		BinaryFormatter bf = new BinaryFormatter();

		Stream s = new FileStream(string.Format("{0}/t{1}s{2}", savePath, (int)curPlayer.dataType, slot), FileMode.OpenOrCreate, FileAccess.Write);
		curPlayer.OfflineTime = DateTime.Now;
		bf.Serialize(s, curPlayer);
		s.Close();

		dataState = DataState.Normal;

		sw.Stop ();
		// Pads the call to at least 500 ms, so a 120 ms write then sleeps 380 ms.
		if (sw.ElapsedMilliseconds < 500) {
			Thread.Sleep ((int)(500 - sw.ElapsedMilliseconds));
		}
	}

	public static void Load()
	{
		SaveData tempData = null;
		// Picks the last index entry whose slot equals curSlot. curSlot must have an entry,
		// because tempData is dereferenced below.
		for (int i = 0; i < GameData.data.Count; i++) 
		{
			if(GameData.data[i].slot == curSlot)
			{
				tempData = GameData.data[i];
			}
		}
		string loadPath = string.Format("{0}/t{1}s{2}", savePath, (int)tempData.dataType, curSlot);

		if (!File.Exists(loadPath))
		{
			// curPlayer is left unchanged when the slot file is missing.
			dataState = DataState.NotExist;
			return;
		}

		BinaryFormatter bf = new BinaryFormatter();

		Stream s = new FileStream(loadPath, FileMode.Open, FileAccess.Read);

		try
		{
			//序列化反解出来
			GameData.curPlayer = bf.Deserialize(s) as Player;
			headIconId = curPlayer.mPet.iconID;
			dataState = DataState.Normal;
		}
		catch (Exception)
		{
			dataState = DataState.Broken;
		}

		// Reached on both success and failure, because every exception above is caught.
		s.Close();
	}



	public static void CheckData()
	{
		// Without an index file, data keeps its current contents.
		if (!File.Exists(string.Format("{0}/data", savePath)))
		{
			return;
		}

		BinaryFormatter bf = new BinaryFormatter();

		Stream s = new FileStream(string.Format("{0}/data", savePath), FileMode.Open, FileAccess.Read);
        try
        {
            // A successful read replaces data and rewrites the index on a worker thread; a read
            // that throws is logged and leaves data as it was.
            GameData.data = bf.Deserialize(s) as List<SaveData>;
            if (GameData.data != null)
            {
                SaveSlot();
            }
        }
        catch (Exception e) 
        {
            Debug.Log(e);
        }
        s.Close();
	}

	public static void Delete(int slot, System.Action callBack = null)
	{
		// Removes only the first entry for the slot and deletes its player file. With no matching
		// entry, delPath stays null, File.Exists returns false, and only the index is rewritten.
		string delPath = null;
		for (int i = 0; i < data.Count; i++) 
		{
			if(data[i].slot == slot)
			{
				delPath = string.Format("{0}/t{1}s{2}", savePath, (int)data[i].dataType, slot);
				data.RemoveAt(i);
				break;
			}
		}
		
		if (File.Exists(delPath))
		{
			File.Delete(delPath);
		}
        SaveSlot(callBack);
	}

	/// <summary>
	/// Each Get reads one key; any exception, such as a missing key, is logged and leaves value as
	/// it was, so saves lacking newer keys still load. Overload resolution sends int and string
	/// fields to their own overloads and everything else to the generic one.
	/// </summary>
	class SerializationMethod
	{
		public static void Get(string elementName, ref int value, SerializationInfo info)
		{
			try
			{
				value = info.GetInt32(elementName);
			}
			catch (Exception error)
			{
				Debug.Log (error);
			}
		}
		
		public static void Get(string elementName, ref string value, SerializationInfo info)
		{
			try
			{
				value = info.GetString(elementName);
			}
			catch (Exception error)
			{
				Debug.Log (error);
			}
		}
		
		public static void Get<T>(string elementName, ref T value, SerializationInfo info)
		{
			try
			{
				value = (T)info.GetValue(elementName, typeof(T));
			}
			catch (Exception error)
			{
				Debug.Log (error);
			}
		}
	}

	#endregion

	public static void Init()
	{
		// Caches the persistent data path that every save and load builds its file names from.
		savePath = Application.persistentDataPath;
	}
}
