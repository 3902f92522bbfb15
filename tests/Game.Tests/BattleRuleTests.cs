using UnityEngine;
using Object = UnityEngine.Object;

namespace Game.Tests;

/// <summary>
/// The rules a battle rests on, which the host's show cannot see, run in this process on the engine stand-in with the game's
/// own classes: a shell's flight and where it lands, the crater carved in the ground's pixels, and which tanks the blast hurts.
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
		foreach (var hurter in Object.FindObjectsOfType(typeof(Hurter)))
			KBEngine.Event.deregisterOut(hurter);       // Hurter never deregisters (its onDestroy is not Unity's OnDestroy)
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

	[Fact]
	public void TheShootersClientReportsTheTanksInTheBlastWithTheirDistanceAndNotTheOthers()
	{
		var data = Application.persistentDataPath;
		Application.persistentDataPath = Directory.CreateTempSubdirectory("tankgame-rules-").FullName;
		var app = new KBEngine.KBEngineApp("127.0.0.1", 20013);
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
		}
		finally
		{
			KBEngine.Event.deregisterIn(report);
			app.destroy();
			Directory.Delete(Application.persistentDataPath, true);
			Application.persistentDataPath = data;
		}
	}
}
