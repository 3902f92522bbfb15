using UnityEngine;
using Object = UnityEngine.Object;

namespace Game.Tests;

/// <summary>
/// The rules a battle rests on, which the host's show cannot see, run in this process on the engine stand-in with the game's
/// own classes: a shell's flight and where it lands, the crater carved in the ground's pixels, which tanks the blast hurts,
/// a compound shell's spread and a tank's spawn.
/// The ground is the map's (Stage_1): 20 x 3 units of opaque pixels on the Terrian layer, its surface at y = -2.
/// </summary>
[Collection("host in this process")]
public class BattleRuleTests : IDisposable
{
	readonly HashSet<GameObject> before = Engine.RootObjects.ToHashSet();
	readonly GameObject root = new GameObject("battle rules");
	readonly DestroyedObject ground;
	readonly SkillCache skills;

	public BattleRuleTests()
	{
		Application.contentRoot = HostRun.ProjectRoot();
		root.AddComponent<GlobalConfig>();
		var resources = root.AddComponent<ResourceManager>();
		resources.StartCoroutine(resources.init());
		Engine.Run(0.2f);
		var tables = root.AddComponent<TableDataManager>();
		tables.StartCoroutine(tables.init());
		root.AddComponent<RoomManager>();
		skills = root.AddComponent<SkillCache>();
		Engine.Run(2f);
		skills.StartCoroutine(skills.loadPrefab(1001));
		skills.StartCoroutine(skills.loadPrefab(1002));
		Engine.Run(0.5f);

		var g = Child(root, "ground", new Vector3(0, -3.5f, 0));
		g.layer = LayerMask.NameToLayer("Terrian");
		g.AddComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(2000, 300), new Rect(0, 0, 2000, 300), new Vector2(0.5f, 0.5f), 100f);
		g.AddComponent<PolygonCollider2D>().points = new[] { new Vector2(-10, -1.5f), new Vector2(10, -1.5f), new Vector2(10, 1.49f), new Vector2(-10, 1.49f) };
		ground = g.AddComponent<DestroyedObject>();
	}

	public void Dispose()
	{
		foreach (var o in Engine.RootObjects.Where(o => !before.Contains(o)).ToList())
			Object.DestroyImmediate(o);
		RoomManager.instance = null;
		TableDataManager.instance = null;
		ResourceManager.instance = null;
		SkillCache.instance = null;
		GlobalConfig.instance = null;
	}

	static GameObject Child(GameObject parent, string name, Vector3 position)
	{
		var o = new GameObject(name);
		o.transform.SetParent(parent.transform, false);
		o.transform.position = position;
		return o;
	}

	/// <summary>Fires skill 1001 as CastSkill does (a path object holding the bullet) from <paramref name="from"/>; returns where it exploded.</summary>
	Vector3 Fire(Vector2 from, Vector2 velocity)
	{
		var shooter = new GameObject("shooter");
		shooter.transform.position = new Vector3(from.x, -20, 0);
		Child(shooter, "touch_point", new Vector3(from.x, -20, 0));
		Child(shooter, "body", new Vector3(from.x, -20, 0));
		shooter.AddComponent<Player>();
		var cast = shooter.AddComponent<CastSkill>();
		cast.player = shooter.GetComponent<Player>();
		var skill = TableDataManager.instance.getSkillData(1001);
		var pathObj = new GameObject("BulletPathObj");
		pathObj.transform.position = from;
		var bullet = Object.Instantiate(skills.getSkillPrefabObj(1001).bulletObj);
		bullet.transform.SetParent(pathObj.transform, false);
		bullet.SetActive(true);
		var path = pathObj.AddComponent<BulletParabolaPath>();
		bullet.AddComponent<BulletImmediateExplode>().pushSkillData(skill, cast, 1, velocity.magnitude);
		path.pushPathData(velocity, cast, skill, velocity.magnitude);
		Engine.Run(4f);
		return GameObject.Find("explode_1(Clone)").transform.position;
	}

	[Fact]
	public void AShellFliesItsParabolaWithTheWindAndExplodesWhereItMeetsTheGround()
	{
		const float wind = 2f;
		RoomManager.instance.wind = wind;
		var at = Fire(new Vector2(-6, -1.5f), new Vector2(7, 7));
		// -1.5 + 7 t - 4.9 t^2 = -2 at t = 1.497 s; x = -6 + 7 t + wind t^2 / 2
		float t = (7 + Mathf.Sqrt(49 + 4 * 4.9f * 0.5f)) / (2 * 4.9f);
		Assert.Equal(-6 + 7 * t + wind * t * t / 2, at.x, 0.15f);
		Assert.Equal(-2f, at.y, 0.05f);
	}

	[Fact]
	public void TheBlastCarvesACraterOfTheSkillsRadiusWhoseFloorTheGroundProbeFinds()
	{
		// skill 1002 (the vice gun) carves a circle of radius 1.5 (destroyParam [1.0, 1.5])
		BulletAction.bulletDestroySynInfo(0, 1002, new Vector3(2, -2, 0), Vector3.down, 10);
		Assert.False(ground.isTouch(new Vector2(2, -3.45f)));             // inside the crater
		Assert.True(ground.isTouch(new Vector2(2, -3.55f)));              // below it
		Assert.False(ground.isTouch(new Vector2(3.45f, -2.05f)));
		Assert.True(ground.isTouch(new Vector2(3.55f, -2.05f)));          // beside it
		Assert.Equal(-3.5f, DestroyedObject.GetScenePosition(new Vector2(2, -2), 0).y, 0.02f);   // the floor a tank stands on
		Assert.Equal(-2f, DestroyedObject.GetScenePosition(new Vector2(5, -2), 0).y, 0.02f);
	}

	[Fact]
	public void AStepUpASlopeTooSteepIsRefusedAndCostsNothing()
	{
		// tank 1 (move cost 1, steepest slope 45°) drives right from the floor of a crater of radius 1.5 and stops at its wall
		BulletAction.bulletDestroySynInfo(0, 1002, new Vector3(2, -2, 0), Vector3.down, 10);
		var tank = Tank(2, 1);
		tank.transform.position = new Vector3(2, -3.5f, 0);
		var entity = new KBEngine.Tank();
		entity.onTankAttributeList(1, new List<object> { 0f, 1000f, 2f, 300f, 200f, 0f, 10f, 80f, 45f, 1f });
		tank.AddComponent<PlayerController>().tankEntity = entity;
		var mover = tank.AddComponent<Movable>();
		mover.leftMoveDist = 2f;
		Engine.Run(0.2f);
		mover.moveState = 1;
		Engine.Run(8f);
		Assert.InRange(tank.transform.position.x, 2.8f, 3.2f);
		Assert.InRange(mover.leftMoveDist, 0.5f, 1f);        // the way to the wall cost about 1.2, the refused steps at it nothing
	}

	/// <summary>The tank prefab on the ground at x, with the parts the battle adds to a tank that takes hits.</summary>
	static GameObject Tank(float x, int id)
	{
		GameObject tank = null;
		ResourceManager.instance.loadResource(RoomManager.instance.getTankPerfabName(1), typeof(GameObject), o => tank = (GameObject)o);
		Engine.Run(0.2f);
		tank.transform.position = new Vector3(x, -2, 0);
		tank.AddComponent<ManualPlayer>().playerID = id;
		tank.AddComponent<Hurter>();
		return tank;
	}

	/// <summary>Receives the shooter's report of the blast (the in-event the Tank entity sends to the server as cell calHurt).</summary>
	public class HurtReport
	{
		public List<object> dists, victims;
		public void calHurt(int playerID, int attackPlayerID, uint skillID, List<object> hurtLengthList, List<object> sufferList)
		{
			dists = hurtLengthList;
			victims = sufferList;
		}
	}

	/// <summary>Runs <paramref name="body"/> with the client plugin up, its server stand-in's data in a folder of its own.</summary>
	static void WithApp(Action<KBEngine.KBEngineApp> body)
	{
		var data = Application.persistentDataPath;
		Application.persistentDataPath = Directory.CreateTempSubdirectory("tankgame-rules-").FullName;
		var app = new KBEngine.KBEngineApp("127.0.0.1", 20013);
		try
		{
			body(app);
		}
		finally
		{
			app.destroy();
			Directory.Delete(Application.persistentDataPath, true);
			Application.persistentDataPath = data;
		}
	}

	/// <summary>Adds to the skill table a copy of skill 1001 under <paramref name="id"/>, changed by <paramref name="change"/>.</summary>
	static void AddSkill(int id, Func<SkillData, SkillData> change)
	{
		var skill = TableDataManager.instance.getSkillData(1001);
		skill.skillID = id;
		TableDataManager.instance.getTableData("SkillDataBaseTable")[id] = change(skill);
	}

	[Fact]
	public void TheShootersClientReportsTheTanksInTheBlastWithTheirDistanceAndNotTheOthers() => WithApp(app =>
	{
		var report = new HurtReport();
		KBEngine.Event.registerIn("calHurt", report, "calHurt");
		try
		{
			app.entity_id = 1;
			var shooter = Tank(-6, 1);
			shooter.AddComponent<PlayerController>().playerID = 1;
			var cast = shooter.AddComponent<CastSkill>();
			Tank(2.4f, 2);     // its centre 0.47 from the blast
			Tank(3.2f, 3);     // its edge inside the blast, its centre 1.23 from it
			Tank(4f, 4);       // outside
			Engine.Run(0.2f);
			var bullet = Object.Instantiate(skills.getSkillPrefabObj(1001).bulletObj);
			bullet.transform.SetParent(new GameObject("BulletPathObj").transform, false);
			var action = bullet.AddComponent<BulletImmediateExplode>();
			action.pushSkillData(TableDataManager.instance.getSkillData(1001), cast, 1, 10);
			var blast = new Vector3(2, -2, 0);           // skill 1001: a circle of radius 1
			BulletAction.bulletDestroySynInfo(1, 1001, blast, Vector3.down, 10);
			action.bulletDestroy(1, 1001, blast, Vector3.down, 10);
			KBEngine.Event.processInEvents();
			Assert.Equal(new object[] { 2u, 3u }, report.victims.ToArray());
			Assert.Equal(0.47f, Convert.ToSingle(report.dists[0]), 0.01f);
			Assert.Equal(1.23f, Convert.ToSingle(report.dists[1]), 0.01f);

			// a triangle of edge 2 and apex angle 60° pointing up from (-2, -2): its base runs from x = -3 to -1 on the
			// ground, its circumcentre lies 0.58 above the impact; tank 5's body (x -1.8 to -1.0) reaches into it
			AddSkill(9001, s => { s.destroyParam = new List<float> { 2, 60, 2 }; return s; });
			skills.StartCoroutine(skills.loadPrefab(9001));
			Tank(-1.4f, 5);
			Engine.Run(0.2f);
			var wedge = Object.Instantiate(skills.getSkillPrefabObj(9001).bulletObj);
			wedge.transform.SetParent(new GameObject("BulletPathObj").transform, false);
			action = wedge.AddComponent<BulletImmediateExplode>();
			action.pushSkillData(TableDataManager.instance.getSkillData(9001), cast, 2, 10);
			BulletAction.bulletDestroySynInfo(1, 9001, new Vector3(-2, -2, 0), Vector3.up, 10);
			action.bulletDestroy(1, 9001, new Vector3(-2, -2, 0), Vector3.up, 10);
			KBEngine.Event.processInEvents();
			Assert.Equal(new object[] { 5u }, report.victims.ToArray());
			Assert.Equal(0.65f, Convert.ToSingle(report.dists[0]), 0.01f);

			foreach (var hurter in Object.FindObjectsOfType(typeof(Hurter)))
				Object.DestroyImmediate(((Hurter)hurter).gameObject);
			Assert.False(KBEngine.Event.hasRegisterOut("onRefresHurtFlutter"));   // a destroyed tank listens no more
		}
		finally
		{
			KBEngine.Event.deregisterIn(report);
		}
	});

	[Fact]
	public void ACompoundShellFiresEachChildOnItsOwnLineEvenWhenAChildIsCompoundItself()
	{
		// skill 9100 fires 9101 (itself a compound of one 1001 shell), 1001 and 1001, spread 10° apart: 0°, -10°, +10°
		AddSkill(9101, s => { s.composeSkill = new Dictionary<string, List<float>> { ["skillID"] = new List<float> { 1001 } }; return s; });
		AddSkill(9100, s => { s.composeSkill = new Dictionary<string, List<float>> { ["skillID"] = new List<float> { 9101, 1001, 1001 }, ["angle"] = new List<float> { 10 } }; return s; });
		var cast = Tank(-6, 1).AddComponent<CastSkill>();
		Engine.Run(0.2f);
		cast.castComposeSkill(9100, new Vector3(-6, -1, 0), new Vector3(1, 1, 0).normalized, 5, 1);
		Engine.Run(0.3f);
		var heights = Engine.RootObjects.Where(o => o.name == "BulletPathObj").Select(o => o.transform.position.y).OrderBy(y => y).ToArray();
		Assert.Equal(3, heights.Length);
		Assert.True(heights[1] - heights[0] > 0.1f && heights[2] - heights[1] > 0.1f);   // launched at 35°, 45° and 55°
	}

	[Fact]
	public void ATankWhoseEntityLeavesWhileItLoadsIsNotAddedAndSpawnsWhenItEntersAgain() => WithApp(app =>
	{
		Child(root, "spawn", new Vector3(0, -2, 0)).AddComponent<SpawnSpot>();
		var rooms = RoomManager.instance;
		rooms.leftPlayerNum = 5;
		rooms.onSceneLoaded();
		var entity = new KBEngine.AiTank { id = 7 };
		var props = (Dictionary<string, object>)typeof(KBEngine.Entity).GetField("defpropertys",
			System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(entity);
		props["spawnSide"] = 0;
		props["spawnOrder"] = 0;
		props["spawnSeed"] = 0;
		props["tankIDC"] = 1u;
		props["camp"] = (byte)2;
		rooms.onEnterWorld(entity);
		rooms.onLeaveWorld(entity);
		Engine.Run(0.5f);
		Assert.Null(rooms.getPlayer(7));
		Assert.DoesNotContain(Engine.RootObjects, o => o.name == "tank_1");
		rooms.onEnterWorld(entity);
		Engine.Run(0.5f);
		Assert.NotNull(rooms.getPlayer(7));
	});
}
