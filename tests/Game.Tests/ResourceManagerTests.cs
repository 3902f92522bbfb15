using UnityEngine;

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

		object first = null, second = null, missing = "not called";
		manager.loadResource("Prefabs/UI/TipItem.prefab", typeof(GameObject), o => first = o);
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
}
