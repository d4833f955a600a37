/*
 * Loads game tables from XML resources into one shared ConfigData object and answers lookups
 * against them. XMLLoad must run before any lookup. For each resource it calls XmlElementRead in
 * order: LoadXML, then ReadConfig per section, GetElementCount and ReadElementByIndex per row,
 * typed reads of named fields, and finally UnLoadXML. It empties the lists and maps it fills
 * first, except the collection map, which is written per id. Sickness, cure-food and food lookups
 * index lists by position, so their ids are 1-based row numbers, while the energy lookup scans by
 * level. GetRandomShitID combines the collection table with the current player's pet levels to
 * pick a weighted random id.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ConfigData {
    /// <summary>
    /// Shared object holding every table; the lookup methods read the lists and maps on it, so
    /// callers reach the data through this field.
    /// </summary>
    public static ConfigData instance = new ConfigData();

	public static string server_ip = "192.168.0.137";
	public static int server_port = 5000;
	public static string auth_key = "YOUR_AUTH_KEY";
	public static Language LANGUAGE = Language.ZH_CN;
    /// <summary>
    /// The declared order sets the numbers: the first number of a sickness's cureNeed field is cast
    /// to this enum, so 0 is None and 2 is Type_Food.
    /// </summary>
    public enum CureType{
        None,
        Type_Collect,
        Type_Food,
        Type_Toilet,
    }
    public enum Emotion{
        Vunhappy,
        Unhappy,
        Normal,
        Happy,
        Vhappy,
    }

    /// <summary>
    /// Set to true only when XMLLoad runs to its end; an exception during loading leaves the flag
    /// as it was.
    /// </summary>
    public bool isConfReadOK = false;
    #region 结构自定义
    /// <summary>
    /// id is not read from the XML but set to the row's 1-based position, which is what
    /// GetSicknessItemById relies on.
    /// </summary>
    public class SicknessItem{
        public int id;
        public string name;
        public int location;
        public CureType cureNeedType;
        public int cureNeedCnt;
        public int symptom;

        public string desc;
    }

    /// <summary>
    /// The same instance is held in both allFoodsConfigs and a subType list of foodsConfig, so a
    /// change made through one is seen through the other. isCureFood and state are never set by
    /// XMLLoad and stay 0.
    /// </summary>
    public class CFoodItem
    {
        public int id = 0;
        public int subType = 0;
        
        /// <summary>
        /// These are floats, but XMLLoad fills them from whole-number reads.
        /// </summary>
        public float likeChance = 0f;
        public float hateChance = 0f;
        public int price = 0;
        public int charRqd = 0;
        public int levelRqd = 0;
        public int isCureFood = 0;
        public int state = 0;
    }
    public class CCureFoodItem{
        public int id;
        public int subType;
        public string desc;
    }
    /// <summary>
    /// Value type, so a copy taken from bathsConfig can be changed without touching the stored
    /// entry; XMLLoad leaves state at its default.
    /// </summary>
    public struct CBathItem
    {
        public int id;
        public int subType;
        public int price;
        public int color;
        public int charRqd;
        public int levelRqd;
        public string desc;
        public int state;
    }

    /// <summary>
    /// Stored by value in collectionsConfig. chance is the weight GetRandomShitID uses, and charRqd
    /// with levelRqd decides whether the pet may get this id.
    /// </summary>
    public struct CCollection
    {
        public int id;
        public int charRqd;
        public int levelRqd;
        public int chance;
        public int normalChance;
        public int likeChance;
        public int vLikeChance;
        public int rwdCoin;
        public string desc;
    }
    /// <summary>
    /// 环境值结构，临时删除环境值计算系统，暂时让环境值与健康度正相关。
    /// </summary>
    public class EnergyItem{
        public int id;
        public int level;
        public int bathBaseRatio;
        public int bathRatio;
        public int cureBaseRatio;
        public int cureRatio;
        public int foodBaseRatio;
        public int foodRatio;
        public int toiletBaseRatio;
        public int toiletRatio;
    }
    /// <summary>
    /// 食物评价配置，按食物评价配置
    /// </summary>
    public class FeedEmotion{
        public int likeChance;
        public int hateChance;
        public int neitherChance;
    }
    public struct CItem
    {
        public int id;
        public string name;
    }
    #endregion

    #region 配置初始化
    public List<SicknessItem> sicknessConfig = new List<SicknessItem>();
    public List<CCureFoodItem> cureFoodConfig = new List<CCureFoodItem>();
    /// <summary>
    /// Keyed by the id field read from the XML, not by row position.
    /// </summary>
    public Dictionary<int, CItem> itemsConfig = new Dictionary<int, CItem>();
    public Dictionary<int, CCollection> collectionsConfig = new Dictionary<int, CCollection>();
    /// <summary>
    /// Groups foods by subType; each list keeps file order.
    /// </summary>
    public Dictionary<int, List<CFoodItem>> foodsConfig = new Dictionary<int, List<CFoodItem>>();
    /// <summary>
    /// Every food in file order; GetFoodItemById indexes this list by position.
    /// </summary>
    public List<CFoodItem> allFoodsConfigs = new List<CFoodItem>();
    /// <summary>
    /// Each inner dictionary is keyed by the row's foodType.
    /// </summary>
    public List<Dictionary<int,FeedEmotion>> feedEmojiConfig = new List<Dictionary<int,FeedEmotion>>();
    public List<EnergyItem> energyConfig = new List<EnergyItem>();
    public List<CBathItem> bathsConfig = new List<CBathItem>();
    /// <summary>
    /// Rebuilds the tables from four XML resources in a fixed order. The ItemConfig resource
    /// supplies five sections, read while it stays loaded, and it is unloaded only after the last
    /// one. A malformed row throws and stops the load partway, leaving the tables already rebuilt
    /// in place and isConfReadOK unchanged.
    /// </summary>
    public void XMLLoad()
    {
        string enName = "en_name";
        string enDesc = "en_desc";
        if (LANGUAGE == Language.EN_US)
        {
            enName = "en_name";
            enDesc = "en_desc";
        }
        else if (LANGUAGE == Language.ZH_CN)
        {
            enName = "zh_name";
            enDesc = "zh_desc";
        }
        sicknessConfig.Clear();
        XmlElementRead.LoadXML("SicknessConfig");
        XmlElementRead.ReadConfig("Config");
        for (int i = 0; i < XmlElementRead.GetElementCount(); i++)
        {
            XmlElementRead.ReadElementByIndex(i);
            SicknessItem config_item = new SicknessItem();
            // Taken from the row position, not a file field, so the first row gets id 1 to match
            // the sickID - 1 index in the lookup.
            config_item.id = i + 1;
            config_item.name = XmlElementRead.ReadString("name");
            config_item.location = XmlElementRead.ReadInt("location");
            string cureNeed = XmlElementRead.ReadString("cureNeed");
            // The format is type:count, so "2:3" gives Type_Food with a count of 3. A null read
            // leaves the type None and the count 0, and a value without a colon throws.
            if (cureNeed != null)
            {
                config_item.cureNeedType = (CureType)Convert.ToInt32(cureNeed.Split(':')[0]);
                config_item.cureNeedCnt = Convert.ToInt32(cureNeed.Split(':')[1]);
            }
            
            config_item.symptom = XmlElementRead.ReadInt("symptom");
            config_item.desc = XmlElementRead.ReadString("desc");
            sicknessConfig.Add(config_item);
        }
        XmlElementRead.UnLoadXML();
        energyConfig.Clear();
        XmlElementRead.LoadXML("EnergyConfig");
        XmlElementRead.ReadConfig("EnergyConfig");
        for (int i = 0; i < XmlElementRead.GetElementCount(); i++)
        {
            XmlElementRead.ReadElementByIndex(i);
            EnergyItem config_item = new EnergyItem();
            // Taken from the row position; GetEnergyItemByLevel matches on level, so this id plays
            // no part in lookups here.
            config_item.id = i + 1;
            config_item.level = XmlElementRead.ReadInt("level");
            config_item.bathBaseRatio = XmlElementRead.ReadInt("bathBaseRatio");
            config_item.bathRatio = XmlElementRead.ReadInt("bathRatio");
            config_item.cureBaseRatio = XmlElementRead.ReadInt("cureBaseRatio");
            config_item.cureRatio = XmlElementRead.ReadInt("cureRatio");
            config_item.foodBaseRatio = XmlElementRead.ReadInt("foodBaseRatio");
            config_item.foodRatio = XmlElementRead.ReadInt("foodRatio");
            config_item.toiletBaseRatio = XmlElementRead.ReadInt("toiletBaseRatio");
            config_item.toiletRatio = XmlElementRead.ReadInt("toiletRatio");
            energyConfig.Add(config_item);
        }
        XmlElementRead.UnLoadXML();
        foodsConfig.Clear();
        itemsConfig.Clear();
        allFoodsConfigs.Clear();
        bathsConfig.Clear();
        cureFoodConfig.Clear();
        // Stays loaded for the item, food, collection, bath and cure-food sections until the
        // UnLoadXML after the cure-food loop.
        XmlElementRead.LoadXML("ItemConfig");
        XmlElementRead.ReadConfig("ItemConfig");
        for (int i = 0; i < XmlElementRead.GetElementCount(); i++)
        {
            XmlElementRead.ReadElementByIndex(i);
            CItem config_item = new CItem();
            config_item.id = XmlElementRead.ReadInt("id");
            config_item.name = XmlElementRead.ReadString("name");
            // Add throws on a duplicate id within the file.
            itemsConfig.Add(config_item.id, config_item);
        }

        #region
        XmlElementRead.ReadConfig("FoodConfig");
        for (int i = 0; i < XmlElementRead.GetElementCount(); i++)
        {
            XmlElementRead.ReadElementByIndex(i);
            CFoodItem config_item = new CFoodItem();
            config_item.id = XmlElementRead.ReadInt("id");
            config_item.subType = XmlElementRead.ReadInt("subType");
            config_item.likeChance = XmlElementRead.ReadInt("likeChance");
            config_item.hateChance = XmlElementRead.ReadInt("hateChance");
            config_item.price = XmlElementRead.ReadInt("price");
            // Added before the condition is parsed; because CFoodItem is a class, the later
            // charRqd and levelRqd writes still show in the list.
            allFoodsConfigs.Add(config_item);
            string condition = XmlElementRead.ReadString("condition");
            // The condition is charRqd,levelRqd, so "1,4" gives charRqd 1 and levelRqd 4; an empty
            // or missing condition leaves both at 0.
            if (!string.IsNullOrEmpty (condition)) {
				config_item.charRqd = Convert.ToInt32(condition.Split(',')[0]);
				config_item.levelRqd = Convert.ToInt32(condition.Split(',')[1]);
			}
            List<CFoodItem> subList;
            // Creates a subType's list the first time that subType appears, so foodsConfig only
            // has keys for subTypes present in the file.
            if (!foodsConfig.TryGetValue(config_item.subType, out subList))
            {
                subList = new List<CFoodItem>();
                foodsConfig.Add(config_item.subType, subList);
            }
            subList.Add(config_item);
        }
        #endregion
        #region
        XmlElementRead.ReadConfig("CollectionConfig");
        for (int i = 0; i < XmlElementRead.GetElementCount(); i++)
        {
            XmlElementRead.ReadElementByIndex(i);
            CCollection config_item;
            config_item = new CCollection();
            config_item.id = XmlElementRead.ReadInt("id");
            string condition = XmlElementRead.ReadString("condition");

            if (!string.IsNullOrEmpty (condition)) {
				config_item.charRqd = int.Parse (condition.Split (',') [0]);
				config_item.levelRqd = int.Parse (condition.Split (',') [1]);
			}
            config_item.chance = XmlElementRead.ReadInt("chance");
            config_item.desc = XmlElementRead.ReadString("desc");
            config_item.likeChance = XmlElementRead.ReadInt("likeChance");
            config_item.normalChance = XmlElementRead.ReadInt("normalChance");
            config_item.vLikeChance = XmlElementRead.ReadInt("vLikeChance");
            config_item.rwdCoin = XmlElementRead.ReadInt("rwdCoin");
            // Indexer assignment: a repeated id replaces the earlier row instead of throwing.
            collectionsConfig[config_item.id] = config_item;
        }
        #endregion
        #region
        XmlElementRead.ReadConfig("BathConfig");
        for (int i = 0; i < XmlElementRead.GetElementCount(); i++)
        {
            XmlElementRead.ReadElementByIndex(i);
            CBathItem config_item;
            config_item = new CBathItem();
            config_item.id = XmlElementRead.ReadInt("id");
            config_item.subType = XmlElementRead.ReadInt("subType");
            config_item.price = XmlElementRead.ReadInt("price");
            config_item.color = XmlElementRead.ReadInt("color");
            string condition = XmlElementRead.ReadString("condition");
            // Same charRqd,levelRqd format as foods; int.Parse throws on a part that is not a
            // number.
            if (!string.IsNullOrEmpty(condition))
            {
                config_item.charRqd = int.Parse(condition.Split(',')[0]);
                config_item.levelRqd = int.Parse(condition.Split(',')[1]);
            }
            config_item.desc = XmlElementRead.ReadString("desc");
            bathsConfig.Add(config_item);
        }
        #endregion
        #region
        XmlElementRead.ReadConfig("CureFoodConfig");
        for (int i = 0; i < XmlElementRead.GetElementCount(); i++)
        {
            XmlElementRead.ReadElementByIndex(i);
            CCureFoodItem config_item = new CCureFoodItem();
            config_item.id = XmlElementRead.ReadInt("id");
            config_item.subType = XmlElementRead.ReadInt("subType");
            config_item.desc = XmlElementRead.ReadString("desc");
            // Kept in file order, because GetCureFoodItemById indexes by position.
            cureFoodConfig.Add(config_item);
        }
        #endregion

        XmlElementRead.UnLoadXML();

        #region
        feedEmojiConfig.Clear();
        XmlElementRead.LoadXML("FeedEmotionConfig");
        // Reads six sections, Type0Config to Type5Config. The list is cleared first, so the list
        // index equals the type number.
        for (int type = 0; type < 6; type++) {
            XmlElementRead.ReadConfig(string.Format("Type{0}Config", type));
            Dictionary<int,FeedEmotion> dictEmo = new Dictionary<int, FeedEmotion>();
            for (int i = 0; i < XmlElementRead.GetElementCount(); i++)
            {
                XmlElementRead.ReadElementByIndex(i);
               
                FeedEmotion fEmotion = new FeedEmotion();
                
                fEmotion.likeChance = XmlElementRead.ReadInt("likeChance");
                fEmotion.hateChance = XmlElementRead.ReadInt("hateChance");
                fEmotion.neitherChance = XmlElementRead.ReadInt("neitherChance");
                // Keyed by the row's foodType; Add throws if a section repeats a foodType.
                dictEmo.Add(XmlElementRead.ReadInt("foodType"), fEmotion);
            }
            feedEmojiConfig.Add(dictEmo);
        }
        #endregion
        XmlElementRead.UnLoadXML();

        isConfReadOK = true;
    }
    #endregion 

    /// <summary>
    /// A sickID of 1 returns the first row; 0, negative values and values past the count return
    /// null.
    /// </summary>
    public SicknessItem GetSicknessItemById(int sickID)
    {
        if (sickID < 1 || sickID > sicknessConfig.Count)
        {
            return null;
        }
        return sicknessConfig[sickID - 1];
    }

    /// <summary>
    /// Works by position like the sickness lookup: foodID 3 returns the third cure-food row
    /// whatever its id field holds, and an out-of-range value gives null.
    /// </summary>
    public CCureFoodItem GetCureFoodItemById(int foodID) {
        if (foodID < 1 || foodID > cureFoodConfig.Count) {
            return null;
        }
        return cureFoodConfig[foodID - 1];
    }
    /// <summary>
    /// Works by position in allFoodsConfigs, not by the food's id field; an out-of-range value
    /// returns null.
    /// </summary>
    public CFoodItem GetFoodItemById(int foodID) {
        if (foodID < 1 || foodID > allFoodsConfigs.Count) {
            return null;
        }
        return allFoodsConfigs[foodID - 1];
    }


    /// <summary>
    /// Picks a weighted random id from the collections whose level requirement the current pet
    /// meets.
    /// </summary>
    public int GetRandomShitID()
    {
        // Needs GameData.curPlayer and its pet to be set before the call.
        GameData.Pet pet = GameData.curPlayer.mPet;
        RandomItem<int> r_item = new RandomItem<int>(true, true, null);
        // Copies the map's values into a list so the loop can index them.
        List<CCollection> colls = new List<CCollection>(collectionsConfig.Values);
        for (int i = 0; i < colls.Count; i++)
        {
            CCollection item = colls[i];
            // Skips a row when the pet's level for the charRqd type is below levelRqd; with
            // charRqd 2 and levelRqd 5, the row is skipped while that level is 4.
            if (pet.GetLvByType(item.charRqd) < item.levelRqd)
            {
                continue;
            }
            r_item.AddItem(item.id, item.chance);
        }
        // Id 33 takes weight 100 minus r_item.total; if total is 70 after the loop, id 33 gets 30.
        r_item.AddItem(33, 100f - r_item.total);
        int rt = r_item.GetItem();
        Debug.Log(rt);
        return rt;
    }



    /// <summary>
    /// Scans in file order and returns the first row with that level, or null when no row matches.
    /// </summary>
    public EnergyItem GetEnergyItemByLevel(int level)
    {
        for (int i = 0; i < energyConfig.Count; i++)
        {
            if (energyConfig[i].level == level)
            {
                return energyConfig[i];
            }
        }
        return null;
    }
}
