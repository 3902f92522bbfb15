/*
 * Loads a fixed list of JSON config files as Unity resources, parses them with LitJson, and turns
 * named sections of each file into row dictionaries keyed by an integer ID, filed under the
 * section name. A coroutine chain drives the work: init waits on loadAllTable, which waits for
 * loadTableData to fill the raw JSON cache before the synchronous loaders run. Each loader reads
 * one cached file and adds one or more tables to tableDict. Other code reaches the rows through
 * the static instance, getTableData and the skill and state helpers, after init has finished; rows
 * are stored as object and cast back by the caller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using LitJson;

/// <summary>
/// Component that owns every parsed table; it must sit on an active GameObject, because init and
/// loadAllTable start nested coroutines through StartCoroutine on this component.
/// </summary>
public class TableDataManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it is null until the component has woken; when several copies exist, the
    /// last one to wake wins. The lookup helpers below reach the tables through this field rather
    /// than through this.
    /// </summary>
    public static TableDataManager instance = null;

    //Table数据字典
    private Dictionary<string, Dictionary<int, object>> tableDict = new Dictionary<string, Dictionary<int, object>>();
   
    //读取Json文件的缓存
    private Dictionary<string, JsonData> tableCache = new Dictionary<string, JsonData>();

    // Use this for initialization
    void Awake()
    {
        // Assigned in Awake and not in Start so that other objects' Start methods, and any
        // coroutine that yields on init, can already find the manager.
        instance = this;
    }

    void Start()
    {
    }

    /// <summary>
    /// Entry point for loading: callers yield on the returned enumerator, or start it as a
    /// coroutine, and may read tables only after it completes. It may run only once, because a
    /// second run re-adds the same keys to tableCache and tableDict and Dictionary.Add throws on a
    /// duplicate key.
    /// </summary>
    public IEnumerator init()
    {
        yield return StartCoroutine(loadAllTable());
    }


    //读取所有的json文件
    private IEnumerator loadTableData()
    {
        // Each name is a file under Art/datas with a .json extension and also becomes its key in
        // tableCache; the loaders below look files up by these exact strings, so renaming one here
        // means renaming it in its loader too.
        string[] tables = {
                            "d_tankDataInfo", 
                            "d_tankLevelUpResultInfo", 
                            "d_levelExpTable",
                            "d_skillDataInfo",
                            "d_shopTable",
                            "d_stateDataInfo",
                            "d_scoreLevel",
                            "d_campTable",
                            "d_scenesTable",
                            "d_dailyTaskTable",
                            "d_levelRewardTable",
                            "d_hallRes"
                        };

        foreach (string file in tables)
        {
            // Builds a resource path, e.g. "d_shopTable" becomes "Art/datas/d_shopTable.json".
            string fileUrl = "Art/datas/" + file + ".json";

            ResourceLoader res = new ResourceLoader(fileUrl, typeof(TextAsset));
            // Yielding the loader object suspends this coroutine until the load ends, so files are
            // fetched one at a time in list order.
            yield return res;

            // The file's text is parsed into a LitJson tree and cached under its short name; a
            // failed load or bad JSON throws here and stops the rest of the list from loading.
            tableCache.Add(file, JsonMapper.ToObject((res.resource as TextAsset).text));
        }
    }

    //读取所有Table数据
    private IEnumerator loadAllTable()
    {
        // The raw cache must be complete before parsing starts, because every loader below reads
        // tableCache synchronously and silently skips a file that is not there yet.
        yield return StartCoroutine(loadTableData());

        //读取坦克数据基础属性
        loadTankInfoTable();

        //读取坦克数据最大属性
        loadTankInfoMaxTable();

        //读取坦克等级影响属性
        loadTankAttrTable();

        //读取等级经验表
        loadPlayerAndTankLevelExpTable();

        //读取技能数据
        loadSkillData();

        //读取ShopTable数据
        loadShopData();

        //读取状态增益数据
        loadStateData();

        //读取游戏积分对应阶数
        loadScoreData();

        //读取阵营数据
        loadCampData();

        //读取场景数据
        loadScenesData();

        //读取每日任务数据
        loadDailyTaskData();

        //读取等级对应奖励数据
        loadLevelRewardData();

        //读取hall资源地址数据
        loadHallResTable();
    }

    /// <summary>
    /// Returns the cached JSON tree for a file name, or null when the name was never loaded, since
    /// TryGetValue leaves the out value at its default. Every loader checks for that null and
    /// returns without adding any table, so getTableData later yields an empty dictionary for those
    /// table names.
    /// </summary>
    private JsonData initJsonData(string fileName)
    {
        JsonData jsonData;
        tableCache.TryGetValue(fileName, out jsonData);
        return jsonData;
    }

    //读取坦克数据
    private void loadTankInfoTable()
    {
        JsonData jsonData = initJsonData("d_tankDataInfo");
        if (jsonData == null) return;

        string tableName = "TankDataInfoTable";
        Dictionary<int, object> rows = new Dictionary<int, object>();

        // The file must contain this named section; every row below is keyed by tankID and cast to
        // TankDataInfo by readers of "TankDataInfoTable".
        JsonData tableJson = jsonData[tableName];

        if (tableJson.IsObject)
        {
            TankDataInfo tankInfo = new TankDataInfo();

            Dictionary<string, JsonData> table = (Dictionary<string, JsonData>)tableJson.ValueAsObject();
            foreach (JsonData jd in table.Values)
            {

                // The JSON object keys of each row are ignored; only the values are read, and the
                // row ID comes from the tankID field. A repeated tankID makes rows.Add throw.
                int tankID = (int)jd["tankID"];
                tankInfo.tankID = tankID;
                tankInfo.name = (string)jd["name"];
                tankInfo.tankPerfab = (string)jd["perfab"];
                tankInfo.tankIcon = (string)jd["tankIcon"];
                tankInfo.tankSelectIcon = (string)jd["tankSelectIcon"];
                tankInfo.tankDisableIcon = (string)jd["tankDisableIcon"];

                tankInfo.tankAnimotion = (string)jd["tankAnimotion"];     

                tankInfo.tankGroup = (int)jd["tankGroup"];
                // Fractional JSON numbers are held by LitJson as double, so the value is cast to
                // double first and then narrowed to the float the field uses.
                tankInfo.maxPower = (float)(double)jd["maxPower"];
                tankInfo.mainCost = (int)jd["mainCost"];
                tankInfo.vicCost = (int)jd["vicCost"];
                tankInfo.mainGun = (int)jd["mainGun"];
                tankInfo.vicGun = (int)jd["vicGun"];
                tankInfo.hp = (float)(double)jd["hp"];
                tankInfo.moveDist = (float)(double)jd["moveDist"];
                tankInfo.mainGunHurt = (float)(double)jd["mainGunHurt"];
                // The source field for the secondary gun's damage is named slaveGunHurt in the
                // JSON, not vicGunHurt.
                tankInfo.vicGunHurt = (float)(double)jd["slaveGunHurt"];
                tankInfo.minGunAngle = (float)(double)jd["minGunAngle"];
                tankInfo.maxGunAngle = (float)(double)jd["maxGunAngle"];
                tankInfo.maxObscaleAngle = (float)(double)jd["maxObscaleAngle"];

                tankInfo.mainGunIcon = (string)jd["mainGunIcon"];
                tankInfo.vicGunIcon = (string)jd["vicGunIcon"];
                rows.Add(tankID, tankInfo);
            }
        }


        // The table is added even when the section is not a JSON object, in which case it is
        // registered empty.
        tableDict.Add(tableName, rows);

    }

    //读取坦克数据Max
    private void loadTankInfoMaxTable()
    {
        // Reads a second section of the same d_tankDataInfo file that the base tank table uses.
        JsonData jsonData = initJsonData("d_tankDataInfo");
        if (jsonData == null) return;

        string tableName = "TankDataMaxInfoTable";
        Dictionary<int, object> rows = new Dictionary<int, object>();

        JsonData tableJson = jsonData[tableName];

        if (tableJson.IsObject)
        {
            TankDataMaxInfo tankMaxInfo = new TankDataMaxInfo();

            Dictionary<string, JsonData> table = (Dictionary<string, JsonData>)tableJson.ValueAsObject();
            foreach (JsonData jd in table.Values)
            {
                int tankID = (int)jd["lineID"];
                // The lineID read above is replaced, so the row is always stored under key 1;
                // together with the break below, the table holds at most one row, built from
                // whichever entry the enumeration yields first.
                tankID = 1;
                tankMaxInfo.hpMax = (float)(double)jd["hpMax"];
                tankMaxInfo.moveDistMax = (float)(double)jd["moveDistMax"];
                tankMaxInfo.maxPowerMax = (float)(double)jd["maxPowerMax"];
                tankMaxInfo.gunAngleMax = (float)(double)jd["gunAngleMax"];
                tankMaxInfo.mainGunHurtMax = (float)(double)jd["mainGunHurtMax"];
                tankMaxInfo.vicGunHurtMax = (float)(double)jd["slaveGunHurtMax"];

                rows.Add(tankID, tankMaxInfo);
                break;
            }
        }


        tableDict.Add(tableName, rows);

    }

    //读取坦克属性成长表
    private void loadTankAttrTable()
    {
        JsonData jsonData = initJsonData("d_tankLevelUpResultInfo");
        if (jsonData == null) return;

        string tableName = "TankLevelAttrTable";
        Dictionary<int, object> rows = new Dictionary<int, object>();

        // Groups attribute strings first by tankID and then by level; e.g. entries (tankID 2,
        // level 1) and (tankID 2, level 3) give outer[2] = {1: attr, 3: attr}. A repeated level
        // for the same tank makes the inner Add throw.
        Dictionary<int, Dictionary<int, string>> tankLevelAttrDict = new Dictionary<int, Dictionary<int, string>>();

        JsonData tableJson = jsonData[tableName];

        if (tableJson.IsObject)
        {
            TankAttrInfo tankAttrInfo = new TankAttrInfo();
            tankAttrInfo.attrDict = new Dictionary<int, float>();

            Dictionary<string, JsonData> table = (Dictionary<string, JsonData>)tableJson.ValueAsObject();
            foreach (KeyValuePair<string, JsonData> item in table)
            {
                int tankNum = (int)item.Value["tankNum"];//每个坦克的基本属性Id.
                int tankID = (int)item.Value["tankID"];//每个坦克Id.
                int level = (int)item.Value["level"];//对应的等级
                string attribute = (string)item.Value["attribute"];

                if (!tankLevelAttrDict.ContainsKey(tankID))
                {
                    Dictionary<int, string> dic = new Dictionary<int, string>();
                    dic.Add(level, attribute);
                    tankLevelAttrDict.Add(tankID, dic);
                }
                else
                {
                    tankLevelAttrDict[tankID].Add(level, attribute);
                }

                // Every row, keyed by tankNum, holds a reference to the one grouping dictionary,
                // which keeps growing during the loop; after loading, any row therefore exposes
                // all tanks and all levels. Readers must cast the value to Dictionary<int,
                // Dictionary<int, string>>, and a repeated tankNum throws.
                rows.Add(tankNum, tankLevelAttrDict);

            }

            // Unlike the two tank loaders above, this table is registered only when the section is
            // a JSON object; otherwise "TankLevelAttrTable" is never added.
            tableDict.Add(tableName, rows);
        }
    }

    //读取玩家等级经验表
    private void loadPlayerAndTankLevelExpTable()
    {
        JsonData jsonData = initJsonData("d_levelExpTable");
        if (jsonData == null) return;

        {
            // Both level tables come from the same file and share its layout; they differ only in
            // the section name used as their table key.
            string tableName = "AccountLevelExpTable";
            JsonData tableJson = jsonData[tableName];

            if (tableJson.IsObject)
            {
                Dictionary<int, object> rows = new Dictionary<int, object>();

                Dictionary<string, JsonData> table = (Dictionary<string, JsonData>)tableJson.ValueAsObject();
                foreach (JsonData jd in table.Values)
                {
                    int level = (int)jd["level"];
                    int value = (int)jd["exp"];
                    // Rows hold plain boxed ints, not row objects, e.g. {"level": 3, "exp": 500}
                    // gives rows[3] = 500, so readers unbox with (int).
                    rows.Add(level, value);
                }

                tableDict.Add(tableName, rows);

            }
        }

        {
            string tableName = "TankLevelExpTable";
            JsonData tableJson = jsonData[tableName];

            if (tableJson.IsObject)
            {
                Dictionary<int, object> rows = new Dictionary<int, object>();

                Dictionary<string, JsonData> table = (Dictionary<string, JsonData>)tableJson.ValueAsObject();
                foreach (JsonData jd in table.Values)
                {
                    int level = (int)jd["level"];
                    int value = (int)jd["exp"];
                    rows.Add(level, value);

                }

                tableDict.Add(tableName, rows);

            }
        }

    }

    //读取技能数据
    private void loadSkillData()
    {
        JsonData jsonData = initJsonData("d_skillDataInfo");
        if (jsonData == null) return;

        // Rows are stored as SkillData under each entry's skillID; getSkillData below is the typed
        // reader for this table.
        string tableName = "SkillDataBaseTable";
        JsonData tableJson = jsonData[tableName];

        if (tableJson.IsObject)
        {
            SkillData skillData = new SkillData();
            Dictionary<int, object> rows = new Dictionary<int, object>();

            Dictionary<string, JsonData> table = (Dictionary<string, JsonData>)tableJson.ValueAsObject();

            foreach (JsonData jd in table.Values)
            {
                int skillId = (int)jd["skillID"];

                skillData.skillID = skillId;
                skillData.skillName = (string)jd["skillName"];
                skillData.perfabName = (string)jd["bulletPerfab"];
                skillData.attackActionType = (int)jd["attackActionType"];
                skillData.releaseType = (int)jd["releaseType"];
                skillData.releaseParam = new List<int>();
                JsonData releaseParamJsonData = jd["releaseParam"];

                // releaseParam, states and destroyParam stay empty lists when their JSON value is
                // not an array, so readers never see null for them.
                if (releaseParamJsonData.IsArray)
                {
                    for (int i = 0; i < releaseParamJsonData.Count; ++i)
                    {
                        skillData.releaseParam.Add((int)releaseParamJsonData[i]);
                    }
                }

                skillData.duration = (int)jd["duration"];
                skillData.triggerType = (int)jd["triggerType"];
                skillData.status = new List<int>();
                JsonData statesJsonData = jd["states"];
                if (statesJsonData.IsArray)
                {
                    for (int i = 0; i < statesJsonData.Count; ++i)
                    {
                        skillData.status.Add((int)statesJsonData[i]);
                    }
                }

                skillData.triggerSkill = (int)jd["triggerSkill"];
                skillData.bulletTrackType = (int)jd["bulletTrackType"];

                skillData.trackParam = new Dictionary<string, List<string>>();      //技能轨迹参数值
                JsonData paramJsData = jd["trackParam"];
                // A null result is treated as no track parameters, which leaves trackParam as an
                // empty dictionary.
                Dictionary<string, JsonData> jsDic = (Dictionary<string, JsonData>)paramJsData.ValueAsObject();
                if (jsDic != null)
                {
                    foreach (KeyValuePair<string, JsonData> kv in jsDic)
                    {
                        List<string> listParam = new List<string>();
                        if (kv.Value.IsArray)
                        {
                            for (int i = 0; i < kv.Value.Count; i++)
                            {
                                string paramStr = (string)kv.Value[i];
                                // Each array element is one string holding several values joined
                                // by a single-quote character, e.g. "1'2'3" becomes "1", "2", "3";
                                // the pieces of all elements are appended, in order, to one list
                                // per key.
                                string[] arrStr = paramStr.Split(new char[] { '\'' });
                                for (int index = 0; index < arrStr.Length; index++)
                                {
                                    listParam.Add(arrStr[index]);
                                }
                            }
                        }

                        skillData.trackParam.Add(kv.Key, listParam);
                    }
                }

                // The bool cast requires the JSON value to be a true/false literal; a number such
                // as 0 or 1 in this field fails the cast.
                skillData.checkDestroyTerrain = (bool)jd["checkDestroyTerrain"];

                skillData.skillEffect = (string)jd["skillEffect"];
                skillData.effectDelayDestroyTime = (float)(double)jd["effectDelayDestroyTime"];

                skillData.destroyPerfab = (string)jd["destroyPerfab"];
                skillData.destroyParam = new List<float>();
                JsonData destroyParamJsonData = jd["destroyParam"];
                if (destroyParamJsonData.IsArray)
                {
                    for (int i = 0; i < destroyParamJsonData.Count; ++i)
                    {
                        skillData.destroyParam.Add((float)(double)destroyParamJsonData[i]);
                    }
                }

                // Built like trackParam but each piece is parsed to float, so a piece that is not
                // a number, including the empty string left by a trailing quote, makes float.Parse
                // throw.
                skillData.composeSkill = new Dictionary<string, List<float>>();
                JsonData composeSkillJsData = jd["composeSkill"];
                Dictionary<string, JsonData> composeSkillJs = (Dictionary<string, JsonData>)composeSkillJsData.ValueAsObject();
                if (composeSkillJs != null)
                {
                    foreach (KeyValuePair<string, JsonData> kv in composeSkillJs)
                    {
                        List<float> listParam = new List<float>();
                        if (kv.Value.IsArray)
                        {
                            for (int i = 0; i < kv.Value.Count; i++)
                            {
                                // Parsed in the invariant culture, so a '.' is the decimal point
                                // whatever the device locale.
                                string paramStr = (string)kv.Value[i];
                                string[] arrStr = paramStr.Split(new char[] { '\'' });
                                for (int index = 0; index < arrStr.Length; index++)
                                {
                                    listParam.Add(float.Parse(arrStr[index], System.Globalization.CultureInfo.InvariantCulture));
                                }
                            }
                        }

                        skillData.composeSkill.Add(kv.Key, listParam);
                    }
                }

                JsonData hurtParamJsData = jd["hurtParam"];
                Dictionary<string, JsonData> hurtParamJs = (Dictionary<string, JsonData>)hurtParamJsData.ValueAsObject();
                // Only whether hurtParam yields an object is kept; its contents are not read here.
                skillData.hasHurt = (hurtParamJs == null) ? false : true;

                skillData.triggerParam = (int)jd["triggerParam"];
                // These three flags are stored in the JSON as integers, and only the value 1 means
                // true; 0, 2 or any other number gives false.
                skillData.cameraFollow = ((int)jd["cameraFollow"] == 1) ? true : false;
                skillData.delayCollider = ((int)jd["delayCollider"] == 1) ? true : false;
                skillData.ignoreWindPillar = ((int)jd["ignoreWindPillar"] == 1) ? true : false;

                rows.Add(skillId, skillData);
            }

            tableDict.Add(tableName, rows);

        }

    }

    //根据技能ID获取技能数据
    public SkillData getSkillData(uint skillID)
    {
        // Fallback returned when the ID is missing: a default SkillData, not null, so callers get
        // default field values instead of a null reference.
        var data = new SkillData();
        var mgr = TableDataManager.instance;
        var tableName = "SkillDataBaseTable";
        var table = mgr.getTableData(tableName);

        // The uint ID is cast to int to match the table keys; an ID above int.MaxValue becomes
        // negative and will not be found.
        if (!table.ContainsKey((int)skillID))
        {
            Debug.LogError("技能表中没有技能" + skillID);
            return data;
        }

        object row;
        table.TryGetValue((int)skillID, out row);
        // When SkillDataBaseTable was never loaded, getTableData returns an empty dictionary, so
        // this method takes the missing-ID branch and logs an error rather than throwing.
        return (SkillData)row;
    }

    //读取ShopTable数据 分为 道具 坦克 资源货币
    private void loadShopData()
    {
        JsonData jsonData = initJsonData("d_shopTable");
        if (jsonData == null) return;

        //道具数据
        string tableName = "ItemDataTable";
        JsonData tableJson = jsonData[tableName];

        if (tableJson.IsObject)
        {
            ItemDataInfo itemData = new ItemDataInfo();
            Dictionary<int, object> rows = new Dictionary<int, object>();

            Dictionary<string, JsonData> table = (Dictionary<string, JsonData>)tableJson.ValueAsObject();

            foreach (JsonData jd in table.Values)
            {
                // The shop file feeds three tables: items, tanks for sale and currency packs; each
                // section is optional, and a section that is not an object adds no table.
                int itemId = (int)jd["item"];

                // JSON integers are read as int and then cast to uint, so a negative value wraps
                // to a large unsigned number rather than failing.
                itemData.itemType = (uint)(int)jd["type"];
                itemData.itemID = (uint)itemId;
                itemData.skillID = (uint)(int)jd["skill"];
                itemData.itemPrice = (uint)(int)jd["money"];
                itemData.strIcon = (string)jd["icon"];
                // Language is read at load time: en_US selects the _en columns, and every other
                // language selects the _cn columns. Changing the language later does not reload
                // these text fields.
                if (GlobalConfig.instance.Language == LanguageType.en_US)
                {
                    itemData.name = (string)jd["name_en"];
                    itemData.desc = (string)jd["desc_en"];
                }
                else
                {
                    itemData.name = (string)jd["name_cn"];
                    itemData.desc = (string)jd["desc_cn"];
                }

                rows.Add(itemId, itemData);
            }

            tableDict.Add(tableName, rows);
        }

        //坦克数据
        tableName = "TankDataBuyTable";
        // Reuses tableJson for the next section, so each section name must exist in the file.
        tableJson = jsonData[tableName];

        if (tableJson.IsObject)
        {
            tankDataBuyInfo tankBuyInfo = new tankDataBuyInfo();
            Dictionary<int, object> rows = new Dictionary<int, object>();

            Dictionary<string, JsonData> table = (Dictionary<string, JsonData>)tableJson.ValueAsObject();

            foreach (JsonData jd in table.Values)
            {
                int tankId = (int)jd["tankID"];
                tankBuyInfo.tankID = tankId;
                tankBuyInfo.price = (uint)(int)jd["price"];
                tankBuyInfo.name = (string)jd["name"];
                if (GlobalConfig.instance.Language == LanguageType.en_US)
                {
                    tankBuyInfo.imgName = (string)jd["imgName_en"];
                }
                else
                {
                    tankBuyInfo.imgName = (string)jd["imgName_cn"];
                }

                tankBuyInfo.activeBG = (string)jd["activeBG"];
                tankBuyInfo.deactBG = (string)jd["deactBG"];
                tankBuyInfo.anim = (string)jd["anim"];
                tankBuyInfo.iconDisable = (string)jd["iconDisable"];

                rows.Add(tankId, tankBuyInfo);
            }

            tableDict.Add(tableName, rows);

        }

        //资源货币数据
        tableName = "ResDataBuyTable";
        tableJson = jsonData[tableName];

        if (tableJson.IsObject)
        {
            resDataBuyInfo resBuyInfo = new resDataBuyInfo();
            Dictionary<int, object> rows = new Dictionary<int, object>();

            Dictionary<string, JsonData> table = (Dictionary<string, JsonData>)tableJson.ValueAsObject();

            foreach (JsonData jd in table.Values)
            {
                int resId = (int)jd["resID"];
                resBuyInfo.resID = resId;
                resBuyInfo.buyType = (uint)(int)jd["buyType"];
                resBuyInfo.getType = (uint)(int)jd["getType"];
                resBuyInfo.getNum = (uint)(int)jd["getNum"];

                resBuyInfo.icon = (string)jd["icon"];
                if (GlobalConfig.instance.Language == LanguageType.en_US)
                {
                    resBuyInfo.name = (string)jd["name_en"];
                    // The price comes from a language-specific column and must hold a fractional
                    // JSON number for the double cast.
                    resBuyInfo.price = (float)(double)jd["price_en"];
                }
                else
                {
                    resBuyInfo.name = (string)jd["name_cn"];
                    resBuyInfo.price = (float)(double)jd["price_cn"];
                }

                rows.Add(resId, resBuyInfo);
            }

            tableDict.Add(tableName, rows);
        }
    }

    //读取状态效果DataTable
    private void loadStateData()
    {
        JsonData jsonData = initJsonData("d_stateDataInfo");
        if (jsonData == null) return;

        string tableName = "StateDataTable";
        JsonData tableJson = jsonData[tableName];

        if (tableJson.IsObject)
        {
            StateDataInfo stateInfo = new StateDataInfo();
            Dictionary<int, object> rows = new Dictionary<int, object>();

            Dictionary<string, JsonData> table = (Dictionary<string, JsonData>)tableJson.ValueAsObject();

            foreach (JsonData jd in table.Values)
            {
                int stateId = (int)jd["stateID"];
                stateInfo.stateID = stateId;
                stateInfo.stateName = (string)jd["name"];
                stateInfo.stateEffectRota = (int)jd["effectRot"];
                stateInfo.stateEffect = (string)jd["effect"];
                stateInfo.stateEffectImp = (string)jd["effectImp"];
                stateInfo.effectDuration = (float)(double)jd["effectDuration"];
                stateInfo.playType = (int)jd["playType"];
 
                // Maps an integer key to the list of numbers parsed from that key's strings, e.g.
                // key "2" with ["0.5'1"] gives element[2] = [0.5, 1.0].
                stateInfo.element = new Dictionary<int, List<double>>();
                JsonData elementJsonData = jd["element"];
                // A null result means the state has no element entries, which leaves the
                // dictionary empty.
                Dictionary<string, JsonData> element = (Dictionary<string, JsonData>)elementJsonData.ValueAsObject();
                if (element != null)
                {

                    foreach (KeyValuePair<string, JsonData> item in element)
                    {
                        List<double> arrValue = new List<double>();
                        if (item.Value.IsArray)
                        {
                            
                            for (int i = 0; i < item.Value.Count; i++)
                            {
                                string paramStr = (string)item.Value[i];
                                string[] arrStr = paramStr.Split(new char[] { '\'' });
                                for (int index = 0; index < arrStr.Length; index++)
                                {
                                    // The invariant culture keeps '.' as the decimal point on any
                                    // device locale; a piece that is not a number throws.
                                    arrValue.Add(double.Parse(arrStr[index], System.Globalization.CultureInfo.InvariantCulture));
                                }
                            }
                        }

                        // The JSON object keys must be integer text, since int.Parse throws on
                        // anything else, and a key repeated after parsing (for example "1" and
                        // "01") makes Add throw.
                        stateInfo.element.Add(int.Parse(item.Key), arrValue);
                    }
                }

                rows.Add(stateId, stateInfo);
            }

            tableDict.Add(tableName, rows);

        }
    }

    //读取积分table
    private void loadScoreData()
    {
        JsonData jsonData = initJsonData("d_scoreLevel");
        if (jsonData == null) return;

        string tableName = "ScoreDataTable";
        JsonData tableJson = jsonData[tableName];

        if (tableJson.IsObject)
        {
            ScoreDataInfo scoreInfo = new ScoreDataInfo();
            Dictionary<int, object> rows = new Dictionary<int, object>();

            Dictionary<string, JsonData> table = (Dictionary<string, JsonData>)tableJson.ValueAsObject();

            foreach (JsonData jd in table.Values)
            {
                // The score threshold is both the row key and a field; scoreHigh is read but not
                // used as a key.
                int score = (int)jd["score"];
                scoreInfo.score = score;
                scoreInfo.scoreHigh = (int)jd["scoreHigh"];

                scoreInfo.icon = (string)jd["icon"];                

                rows.Add(score, scoreInfo);
            }

            tableDict.Add(tableName, rows);

        }
    }

    //读取阵营table
    private void loadCampData()
    {
        JsonData jsonData = initJsonData("d_campTable");
        if (jsonData == null) return;

        string tableName = "CampDataTable";
        JsonData tableJson = jsonData[tableName];

        if (tableJson.IsObject)
        {
            CampDataInfo campInfo = new CampDataInfo();
            Dictionary<int, object> rows = new Dictionary<int, object>();

            Dictionary<string, JsonData> table = (Dictionary<string, JsonData>)tableJson.ValueAsObject();

            foreach (JsonData jd in table.Values)
            {
                // Rows are keyed by campID and hold only the two icon names.
                int campId = (int)jd["campID"];
                campInfo.campID = campId;
                campInfo.iconSmall = (string)jd["iconSmall"];

                campInfo.iconLarge = (string)jd["iconLarge"];


                rows.Add(campId, campInfo);
            }

            tableDict.Add(tableName, rows);

        }
    }    

    //读取场景table
    private void loadScenesData()
    {
        JsonData jsonData = initJsonData("d_scenesTable");
        if (jsonData == null) return;

        string tableName = "ScenesTable";
        JsonData tableJson = jsonData[tableName];

        if (tableJson.IsObject)
        {
            SceneDataInfo sceneInfo = new SceneDataInfo();
            Dictionary<int, object> rows = new Dictionary<int, object>();

            Dictionary<string, JsonData> table = (Dictionary<string, JsonData>)tableJson.ValueAsObject();

            foreach (JsonData jd in table.Values)
            {
                int sceneId = (int)jd["sceneID"];
                sceneInfo.sceneID = sceneId;

                // Same language rule as the shop tables: en_US uses sceneName_en, and every other
                // language uses sceneName_cn.
                if (GlobalConfig.instance.Language == LanguageType.en_US)
                {
                    sceneInfo.name = (string)jd["sceneName_en"];
                }
                else
                {
                    sceneInfo.name = (string)jd["sceneName_cn"];
                }

                sceneInfo.icon = (string)jd["sceneIcon"];
                // resourceName is stored as read, with no path prefix added.
                sceneInfo.resourceAddr = (string)jd["resourceName"];

                rows.Add(sceneId, sceneInfo);
            }

            tableDict.Add(tableName, rows);

        }
    }

    //读取每日任务
    private void loadDailyTaskData()
    {
        JsonData jsonData = initJsonData("d_dailyTaskTable");
        if (jsonData == null) return;

        string tableName = "DailyTaskTable";
        JsonData tableJson = jsonData[tableName];

        if (tableJson.IsObject)
        {
            DailyTaskDataInfo dailyTaskInfo = new DailyTaskDataInfo();
            Dictionary<int, object> rows = new Dictionary<int, object>();

            Dictionary<string, JsonData> table = (Dictionary<string, JsonData>)tableJson.ValueAsObject();

            foreach (JsonData jd in table.Values)
            {
                int taskID = (int)jd["taskID"];
                dailyTaskInfo.taskID = taskID;
                dailyTaskInfo.taskType = (int)jd["taskType"];
                // Task name and description follow the same language rule; rows are keyed by
                // taskID.
                if (GlobalConfig.instance.Language == LanguageType.en_US)
                {
                    dailyTaskInfo.name = (string)jd["name_en"];
                    dailyTaskInfo.desc = (string)jd["desc_en"];
                }
                else
                {
                    dailyTaskInfo.name = (string)jd["name_cn"];
                    dailyTaskInfo.desc = (string)jd["desc_cn"];
                }

                // The JSON field names differ from the field names here: rewardDiamond fills
                // diamond and count fills triggerCount.
                dailyTaskInfo.diamond = (int)jd["rewardDiamond"];
                dailyTaskInfo.triggerCount = (int)jd["count"];

                dailyTaskInfo.useTank = (string)jd["usetank"];
                dailyTaskInfo.useItem = (string)jd["useItem"];

                rows.Add(taskID, dailyTaskInfo);
            }

            tableDict.Add(tableName, rows);

        }

        tableName = "StarRewardTable";
        // A second section of the daily task file, keyed by the number of stars (starRewardTimes)
        // needed for a reward.
        tableJson = jsonData[tableName];

        if (tableJson.IsObject)
        {
            StarRewardDataInfo starRewardInfo = new StarRewardDataInfo();
            Dictionary<int, object> rows = new Dictionary<int, object>();

            Dictionary<string, JsonData> table = (Dictionary<string, JsonData>)tableJson.ValueAsObject();

            foreach (JsonData jd in table.Values)
            {
                int starTimes = (int)jd["starRewardTimes"];
                starRewardInfo.starRewardTimes = starTimes;
                starRewardInfo.rewardNum = (int)jd["rewardNum"];


                rows.Add(starTimes, starRewardInfo);
            }

            tableDict.Add(tableName, rows);
        }
    }

    //获取状态效果数据
    public string getStateEffect(uint stateID)
    {
        // The four state helpers scan every row of StateDataTable and return the value from the
        // first row whose stateID equals the argument, rather than using the dictionary key. The
        // int stateID and uint argument are compared as long, so negative stored IDs never match.
        string tableName = "StateDataTable";
        Dictionary<int, object> table = instance.getTableData(tableName);

        foreach (var item in table.Values)
        {
            StateDataInfo info = (StateDataInfo)item;
            if (info.stateID == stateID)
            {
                return info.stateEffect;
            }
        }

        // Returned both when no row matches and when the table was never loaded, since
        // getTableData then yields an empty dictionary.
        return string.Empty;
    }

    /// <summary>
    /// Same scan as getStateEffect, returning the effectImp column, or an empty string when nothing
    /// matches.
    /// </summary>
    public string getStateEffectImp(uint stateID)
    {
        string tableName = "StateDataTable";
        Dictionary<int, object> table = instance.getTableData(tableName);

        foreach (var item in table.Values)
        {
            StateDataInfo info = (StateDataInfo)item;
            if (info.stateID == stateID)
            {
                return info.stateEffectImp;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Returns 0 when no row matches, which callers cannot tell apart from a state whose duration
    /// is actually 0.
    /// </summary>
    public float getStateEffectDuration(uint stateID)
    {
        string tableName = "StateDataTable";
        Dictionary<int, object> table = instance.getTableData(tableName);

        foreach (var item in table.Values)
        {
            StateDataInfo info = (StateDataInfo)item;
            if (info.stateID == stateID)
            {
                return info.effectDuration;
            }
        }

        return 0;
    }

    /// <summary>
    /// Returns the effectRot column of the matching row, or 0 when nothing matches.
    /// </summary>
    public int getStateEffectRotate(uint stateID)
    {
        string tableName = "StateDataTable";
        Dictionary<int, object> table = instance.getTableData(tableName);

        foreach (var item in table.Values)
        {
            StateDataInfo info = (StateDataInfo)item;
            if (info.stateID == stateID)
            {
                return info.stateEffectRota;
            }
        }

        return 0;
    }

    /// <summary>
    /// Returns the stored dictionary itself when the name is known, so edits made by a caller
    /// change the shared table.
    /// </summary>
    public Dictionary<int, object> getTableData(string tableName)
    {
        // For an unknown name, this fresh empty dictionary is returned and not stored, so adding
        // to it has no effect on later lookups.
        Dictionary<int, object> table = new Dictionary<int, object>();

        if (!tableDict.ContainsKey(tableName))
        {
            return table;
        }
        
        // Runs only after ContainsKey succeeded, so TryGetValue always finds the entry here.
        tableDict.TryGetValue(tableName, out table);

        return table;
    }

    //读取玩家等级道具奖励
    private void loadLevelRewardData()
    {
        JsonData jsonData = initJsonData("d_levelRewardTable");
        if (jsonData == null) return;

        string tableName = "LevelRewardTable";
        JsonData tableJson = jsonData[tableName];

        if (tableJson.IsObject)
        {
            LevelRewardDataInfo levelReward = new LevelRewardDataInfo();
            Dictionary<int, object> rows = new Dictionary<int, object>();

            Dictionary<string, JsonData> table = (Dictionary<string, JsonData>)tableJson.ValueAsObject();

            foreach (JsonData jd in table.Values)
            {
                // Rows are keyed by player level and hold the rewards granted for reaching it.
                int level = (int)jd["level"];
                levelReward.level = level;
                levelReward.exp = (int)jd["exp"];

                levelReward.diamond = (int)jd["diamond"];
                levelReward.gold = (int)jd["gold"];

                // task must be a JSON true/false literal for the bool cast to succeed.
                levelReward.task = (bool)jd["task"];


                rows.Add(level, levelReward);
            }

            tableDict.Add(tableName, rows);

        }
    }

    //读取hall界面资源
    private void loadHallResTable()
    {
        JsonData jsonData = initJsonData("d_hallRes");
        if (jsonData == null) return;

        string tableName = "HallResTable";


        JsonData tableJson = jsonData[tableName];
        if (tableJson.IsObject)
        {
            // The hall tables store paths, not bare names: each string column is prefixed with a
            // folder, e.g. strRoomItem "RoomItem" becomes "prefabs/ui/RoomItem".
            string perfabPath = "prefabs/ui/";
            string texturePath = "texture/hallRes/";

            //hall中每日任务、新手礼包等的资源
            HallResDataInfo hallResInfo = new HallResDataInfo();
            Dictionary<int, object> rows = new Dictionary<int, object>();

            Dictionary<string, JsonData> table = (Dictionary<string, JsonData>)tableJson.ValueAsObject();

            foreach (JsonData jd in table.Values)
            {
                int id = (int)jd["id"];              

                // Prefab columns take the UI prefab folder prefix.
                hallResInfo.strRoomItem = perfabPath + (string)jd["strRoomItem"];
                hallResInfo.strShopPanel = perfabPath + (string)jd["strShopPanel"];
                hallResInfo.strDailyTask = perfabPath + (string)jd["strDailyTask"];
                hallResInfo.strDailyTaskTips = perfabPath + (string)jd["strDailyTaskTips"];
                hallResInfo.strStarBox = perfabPath + (string)jd["strStarBox"];

                // Icon columns take the texture folder prefix instead of the prefab folder.
                hallResInfo.strIconLockPic = texturePath + (string)jd["strIconLockPic"];
                hallResInfo.strIconUnLockPic = texturePath + (string)jd["strIconUnLockPic"];
                hallResInfo.strIconStarBG = texturePath + (string)jd["strIconStarBG"];
                hallResInfo.strIconStar = texturePath + (string)jd["strIconStar"];
                hallResInfo.strIconStarFix = texturePath + (string)jd["strIconStarFix"];

                
                rows.Add(id, hallResInfo);
            }

            tableDict.Add(tableName, rows);

        }

        // Second section of d_hallRes; tableName and tableJson are reused from the first section.
        tableName = "HallChatTable";
        tableJson = jsonData[tableName];

        if (tableJson.IsObject)
        {
            // The prefab prefix for the chat table is set separately here and differs in spelling
            // from the one used for HallResTable.
            string perfabPath = "perfabs/ui/";
            string texturePath = "texture/hallRes/";

            //hall中聊天相关资源
            HallChatDataInfo hallChatInfo = new HallChatDataInfo();
            Dictionary<int, object> rows = new Dictionary<int, object>();

            Dictionary<string, JsonData> table = (Dictionary<string, JsonData>)tableJson.ValueAsObject();

            foreach (JsonData jd in table.Values)
            {
                int id = (int)jd["id"];
                
                // chatCD must be a fractional JSON number for the double cast; chatContentMax must
                // be an integer.
                hallChatInfo.chatCD = (float)(double)jd["chatCD"];
                hallChatInfo.contextMax = (int)jd["chatContentMax"];
                hallChatInfo.strTextInputPic = texturePath + (string)jd["strTextInputPic"];
                hallChatInfo.strVoiceInputPic = texturePath + (string)jd["strVoiceInputPic"];
                hallChatInfo.strFriendPerfab = perfabPath + (string)jd["strFriendPerfab"];
                hallChatInfo.strVoiceTipsPerfab = perfabPath + (string)jd["strVoiceTipsPerfab"];                

                rows.Add(id, hallChatInfo);
            }

            tableDict.Add(tableName, rows);

        }
    }    
    // Update is called once per frame
    void Update()
    {

    }
}
