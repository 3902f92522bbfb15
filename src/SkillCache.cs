using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The prefabs of one skill. bulletObj is always set; effectObj and destroyObj are null when the
/// skill has none. They are inactive templates: users instantiate them and activate the copy.
/// </summary>
public class SkillCacheInfo
{
    public GameObject bulletObj;
    public GameObject effectObj;
    public GameObject destroyObj;
}

/// <summary>
/// Loads and keeps the bullet, caster-effect and explosion prefabs of the skills a battle uses.
/// Bullets are under Prefabs/skills/, the effects under Prefabs/skillEffect/, named by the skill
/// row's bulletPerfab, skillEffect and destroyPerfab.
/// </summary>
public class SkillCache : MonoBehaviour
{
    public static SkillCache instance;

    private Dictionary<uint, SkillCacheInfo> skillPrefabs = new Dictionary<uint, SkillCacheInfo>();
    private List<uint> loadingSkills = new List<uint>();

    void Awake()
    {
        instance = this;
    }

    public SkillCacheInfo getSkillPrefabObj(uint skillID)
    {
        SkillCacheInfo info;
        skillPrefabs.TryGetValue(skillID, out info);
        return info;
    }

    /// <summary>
    /// Loads the skills of both guns of every tank in the battle, with the skills they trigger or
    /// are composed of.
    /// </summary>
    public IEnumerator preLoadSkillPrefab()
    {
        List<uint> skillIDs = new List<uint>();
        Dictionary<int, object> tankTable = TableDataManager.instance.getTableData("TankDataInfoTable");
        foreach (TankController tank in RoomManager.instance.players.Values)
        {
            if (tank == null || tank.tankEntity == null)
                continue;
            object tankIDC = tank.tankEntity.getDefinedPropterty("tankIDC");
            if (tankIDC == null)
                continue;
            object data;
            if (!tankTable.TryGetValue((int)(uint)tankIDC, out data))
                continue;
            TankDataInfo tankData = (TankDataInfo)data;
            addSkill(skillIDs, (uint)tankData.mainGun);
            addSkill(skillIDs, (uint)tankData.vicGun);
        }

        foreach (uint skillID in skillIDs)
        {
            yield return StartCoroutine(loadPrefab(skillID));
        }
    }

    //技能及其附加技能、组合技能
    void addSkill(List<uint> skillIDs, uint skillID)
    {
        if (skillID == 0 || skillIDs.Contains(skillID))
            return;
        Dictionary<int, object> skillTable = TableDataManager.instance.getTableData("SkillDataBaseTable");
        object data;
        if (!skillTable.TryGetValue((int)skillID, out data))
            return;
        skillIDs.Add(skillID);
        SkillData skillData = (SkillData)data;
        addSkill(skillIDs, (uint)skillData.triggerSkill);
        List<float> composeList;
        if (skillData.composeSkill != null && skillData.composeSkill.TryGetValue("skillID", out composeList))
        {
            foreach (float composeID in composeList)
            {
                addSkill(skillIDs, (uint)composeID);
            }
        }
    }

    /// <summary>
    /// Loads one skill's prefabs. If the bullet cannot be loaded the skill stays out of the cache,
    /// and getSkillPrefabObj keeps returning null for it.
    /// </summary>
    public IEnumerator loadPrefab(uint skillID)
    {
        if (skillPrefabs.ContainsKey(skillID))
            yield break;
        if (loadingSkills.Contains(skillID))
        {
            while (loadingSkills.Contains(skillID))
                yield return null;
            yield break;
        }

        Dictionary<int, object> skillTable = TableDataManager.instance.getTableData("SkillDataBaseTable");
        object data;
        if (!skillTable.TryGetValue((int)skillID, out data))
        {
            Debug.LogError("SkillCache: no skill " + skillID);
            yield break;
        }
        SkillData skillData = (SkillData)data;

        loadingSkills.Add(skillID);
        SkillCacheInfo info = new SkillCacheInfo();
        GameObject[] objs = new GameObject[3];
        string[] paths = new string[] {
            getPrefabPath("Prefabs/skills/", skillData.perfabName),
            getPrefabPath("Prefabs/skillEffect/", skillData.skillEffect),
            getPrefabPath("Prefabs/skillEffect/", skillData.destroyPerfab) };
        for (int i = 0; i < paths.Length; i++)
        {
            if (paths[i] == null)
                continue;
            ResourceLoader res = new ResourceLoader(paths[i], typeof(GameObject));
            yield return res;
            GameObject obj = res.resource as GameObject;
            if (obj == null)
                continue;
            // The loaded copy is kept hidden under this object as a template.
            obj.SetActive(false);
            obj.transform.SetParent(transform, false);
            objs[i] = obj;
        }
        info.bulletObj = objs[0];
        info.effectObj = objs[1];
        info.destroyObj = objs[2];
        loadingSkills.Remove(skillID);

        if (info.bulletObj == null)
        {
            Debug.LogError("SkillCache: no bullet prefab for skill " + skillID);
            if (info.effectObj != null)
                Destroy(info.effectObj);
            if (info.destroyObj != null)
                Destroy(info.destroyObj);
            yield break;
        }
        skillPrefabs[skillID] = info;
    }

    string getPrefabPath(string folder, string name)
    {
        if (string.IsNullOrEmpty(name))
            return null;
        return folder + name + ".prefab";
    }
}
