/*
 * Runs ResourceManager and TableDataManager in this test process, advancing time with Engine.Run
 * so that their coroutines finish. Both tests belong to the collection that bars parallel runs,
 * because they set process-wide state: the content root, the current culture and singleton
 * instances.
 */
using System.Globalization;
using System.Text.Json.Nodes;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Game.Tests;

/// <summary>The resource cache, run in this process on the engine stand-in.</summary>
[Collection("host in this process")]
public class ResourceManagerTests
{
	[Fact]
	public void ASecondLoadOfAPrefabGivesANewInstanceAndAMissingResourceGivesNull()
	{
		Application.contentRoot = HostRun.ProjectRoot();
		var manager = new GameObject("resources").AddComponent<ResourceManager>();
		manager.StartCoroutine(manager.init());
		Engine.Run(0.2f);

		// missing starts non-null, so Assert.Null proves that its callback ran with null rather
		// than never running.
		object first = null, second = null, missing = "not called";
		manager.loadResource("Prefabs/UI/TipItem.prefab", typeof(GameObject), o => first = o);
		// The first load finishes before the second starts, so the second request is for a prefab
		// that was already loaded once.
		Engine.Run(0.2f);
		manager.loadResource("Prefabs/UI/TipItem.prefab", typeof(GameObject), o => second = o);
		manager.loadResource("Prefabs/UI/NoSuchPanel.prefab", typeof(GameObject), o => missing = o);
		Engine.Run(0.2f);

		Assert.IsType<GameObject>(first);
		Assert.IsType<GameObject>(second);
		Assert.NotSame(first, second);
		Assert.Equal("TipItem", ((GameObject)second).name);
		Assert.Null(missing);
	}

	[Fact]
	public void TheDecimalsOfTheTablesReadTheSameUnderACommaDecimalLocale()
	{
		var root = StartTests.ContentWithout();
		var datas = Path.Combine(root, "Assets", "StreamingAssets", "art", "datas");
		var skills = JsonNode.Parse(File.ReadAllText(Path.Combine(datas, "d_skilldatainfo.json")));
		// The angle list is one string with an apostrophe between values. Under de-DE, whose
		// decimal separator is a comma, it must still read as 0.5 and 1.5.
		skills["SkillDataBaseTable"]["1001"]["composeSkill"] = new JsonObject { ["angle"] = new JsonArray("0.5'1.5") };
		File.WriteAllText(Path.Combine(datas, "d_skilldatainfo.json"), skills.ToJsonString());
		var state = new JsonObject { ["stateID"] = 1, ["name"] = "slow", ["effectRot"] = 0, ["effect"] = "", ["effectImp"] = "", ["effectDuration"] = 1.5,
			["playType"] = 0, ["element"] = new JsonObject { ["1"] = new JsonArray("0.25") } };
		File.WriteAllText(Path.Combine(datas, "d_statedatainfo.json"), new JsonObject { ["StateDataTable"] = new JsonObject { ["1"] = state } }.ToJsonString());

		var culture = CultureInfo.CurrentCulture;
		var holder = new GameObject("tables");
		try
		{
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			Application.contentRoot = root;
			holder.AddComponent<GlobalConfig>();
			var resources = holder.AddComponent<ResourceManager>();
			resources.StartCoroutine(resources.init());
			Engine.Run(0.2f);
			var tables = holder.AddComponent<TableDataManager>();
			tables.StartCoroutine(tables.init());
			Engine.Run(2f);
			Assert.Equal(new List<float> { 0.5f, 1.5f }, tables.getSkillData(1001).composeSkill["angle"]);
			Assert.Equal(new List<double> { 0.25 }, ((StateDataInfo)tables.getTableData("StateDataTable")[1]).element[1]);
		}
		finally
		{
			// Restoring the culture and content root and clearing the three instances keeps this
			// test's state out of later ones.
			CultureInfo.CurrentCulture = culture;
			Application.contentRoot = HostRun.ProjectRoot();
			Object.DestroyImmediate(holder);
			TableDataManager.instance = null;
			ResourceManager.instance = null;
			GlobalConfig.instance = null;
		}
	}
}
