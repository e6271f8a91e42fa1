// The GamePlay scene's builder: the match managers, the in-match menu, a camera, and the prefabs of
// the hero roles, the balls and the stadiums, as blank placeholders with the game's components.
//
// Sizes (plain, chosen to fit the code's constants): the pitch is seen from above (y); x is its
// height with gravity along +x, z its length. Ground face at x = 6.5 (heroes are placed at x 1.4..5.9
// and fall onto it), ceiling face at x = -9 (volleyball serves from x = -8 onto the top of the net,
// 0.8 high so a hero at it reaches the ball: 1.03 < 1.17), floor face at y = 0
// (heroHeight 1 = capsule radius 0.4, height 2; ballHeight 0.5 = ball radius 0.5). Goals are
// triggers 3 high and 2 deep behind the goal lines at z = +L (red) and -L (blue), L = 12, or 20 on
// the Big stadiums; the red team spawns at goalRed.z - 1.5 and attacks toward -z. The hero model
// sits 0.5 below the hero's centre, level with the ball, so a touching ball (0.9 away) is in kick
// reach (1.02, GameManager.CanKick).
using System;
using UnityEngine;

public static partial class Scenes
{
	const float Ground = 6.5f, Ceiling = -9f;

	static void BuildGamePlay()
	{
		KeptManagers();
		Engine.ExecutionOrder[typeof(FirstScript)] = -100;
		Engine.ExecutionOrder[typeof(LastScript)] = 100;

		GameObject menu = Make("MenuGame", typeof(MenuGame));
		GameManager gm = (GameManager)Make("GameManager", typeof(GameManager)).GetComponent(typeof(GameManager));
		gm.menuObject = menu;
		AddReplayObjects(gm);
		gm.heroInputServerPrefab = HeroPrefab("HeroInputServer", true, false);
		gm.heroInputClientPrefab = HeroPrefab("HeroInputClient", true, false);
		gm.heroModelServerPrefab = HeroPrefab("HeroModelServer", false, false);
		gm.heroModelClientPrefab = HeroPrefab("HeroModelClient", false, true);
		gm.heroSpecPrefab = SpecPrefab();
		gm.heroServerSpecPrefab = Make("HeroServerSpec", typeof(NetworkView));
		Engine.MakePrefab(gm.heroServerSpecPrefab);
		SpectatorViews(gm);
		gm.stadiumPrefabs = new GameObject[StaticVariables.stadiums.Length];
		gm.stadiumScreens = new Texture[StaticVariables.stadiums.Length];
		for (int i = 0; i < gm.stadiumPrefabs.Length; i++)
		{
			gm.stadiumPrefabs[i] = StadiumPrefab(StaticVariables.stadiums[i]);
			gm.stadiumScreens[i] = new Texture2D(2, 2) { name = StaticVariables.stadiums[i] };
		}
		// Balls 42..84 are generated from ballPrefabs[0]; the others each have a prefab.
		gm.ballPrefabs = new GameObject[42];
		gm.ballScreens = new Texture[42];
		for (int i = 0; i < gm.ballPrefabs.Length; i++)
		{
			gm.ballPrefabs[i] = BallPrefab(StaticVariables.balls[i]);
			gm.ballScreens[i] = new Texture2D(2, 2) { name = StaticVariables.balls[i] };
		}

		Make("NetworkManager", typeof(NetworkManager), typeof(NetworkView));
		Make("PredictionManager", typeof(PredictionManager));
		Make("StatsManager", typeof(StatsManager));
		Make("FirstScript", typeof(FirstScript));
		Make("LastScript", typeof(LastScript));
		GameObject cam = Make("Main Camera", typeof(Camera), typeof(CameraScript));
		cam.tag = "MainCamera";
		cam.GetComponent<CameraScript>().isSpectator = true;
		cam.transform.position = new Vector3(0, StaticVariables.cameraHight, 0);
		cam.transform.rotation = Quaternion.Euler(90, -90, 0);
	}

	// A hero: body, model with two materials, kick circle, the layer-12 collider and the second
	// network view; input roles add HeroInput and a camera, the client model the prediction helper.
	static GameObject HeroPrefab(string name, bool input, bool clientModel)
	{
		GameObject hero = Make(name, typeof(Rigidbody), typeof(CapsuleCollider), typeof(Hero), typeof(HeroController), typeof(NetworkInputExchange), typeof(NetworkView));
		if (input) Fill(hero.AddComponent<HeroInput>());
		if (clientModel) Fill(hero.AddComponent<HeroClientPredictionHelper>());
		hero.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;
		CapsuleCollider body = hero.GetComponent<CapsuleCollider>();
		body.radius = 0.4f;
		body.height = 2f;
		// Heroes slide along the ground: their speed is the controller's.
		body.material = new PhysicMaterial { dynamicFriction = 0, staticFriction = 0, frictionCombine = PhysicMaterialCombine.Minimum };
		GameObject model = Rendered("heroModel", 2);
		Child(model, hero, new Vector3(0, -0.5f, 0));
		GameObject circle = Child(Rendered("circle2", 1), hero, Vector3.zero);
		GameObject view2 = Child(Make("networkView2", typeof(NetworkView), typeof(NetworkView2)), hero, Vector3.zero);
		view2.GetComponent<NetworkView2>().heroObject = hero;
		GameObject simple = Child(Make("SimpleCollider", typeof(SphereCollider), typeof(HeroSimpleCollider)), hero, Vector3.zero);
		simple.layer = 12;
		simple.GetComponent<SphereCollider>().radius = 0.4f;
		simple.GetComponent<SphereCollider>().isTrigger = true;
		simple.GetComponent<HeroSimpleCollider>().heroObject = hero;
		Hero h = hero.GetComponent<Hero>();
		h.heroModelObject = model;
		h.circle2 = circle;
		HeroController hc = hero.GetComponent<HeroController>();
		hc.heroModelObject = model;
		hc.networkView2 = view2.GetComponent<NetworkView>();
		if (input)
		{
			GameObject cam = Child(Make("HeroCamera", typeof(Camera), typeof(CameraScript)), hero, new Vector3(0, StaticVariables.cameraHight, 0));
			cam.GetComponent<CameraScript>().hero = hero;
			hc.cameraObject = cam;
		}
		Engine.MakePrefab(hero);
		return hero;
	}

	static GameObject SpecPrefab()
	{
		GameObject spec = Make("HeroSpec", typeof(HeroSpecController));
		GameObject cam = Child(Make("SpecCamera", typeof(Camera), typeof(CameraScript)), spec, new Vector3(0, StaticVariables.cameraHight, 0));
		cam.GetComponent<CameraScript>().isSpectator = true;
		spec.GetComponent<HeroSpecController>().cameraObject = cam;
		Engine.MakePrefab(spec);
		return spec;
	}

	// A ball on layer 8: body, sphere, Ball with its trigger child; the Tennis Ball keeps its speed.
	static GameObject BallPrefab(string name)
	{
		GameObject ball = Make(name, typeof(Rigidbody), typeof(SphereCollider), typeof(Ball), typeof(Renderer));
		ball.layer = 8;
		// Mass 10 as in HeroController's kick example; drag slows a kicked ball within the pitch.
		ball.GetComponent<Rigidbody>().mass = 10;
		ball.GetComponent<Rigidbody>().drag = 1;
		ball.GetComponent<Renderer>().sharedMaterials = new[] { new Material(Shader.Find("Diffuse")) };
		ball.GetComponent<SphereCollider>().material = new PhysicMaterial { bounciness = 0.5f };
		GameObject trigger = Child(Make("ballTrigger", typeof(SphereCollider)), ball, Vector3.zero);
		trigger.GetComponent<SphereCollider>().radius = 0.55f;
		trigger.GetComponent<SphereCollider>().isTrigger = true;
		ball.GetComponent<Ball>().ballTrigger = trigger;
		if (name == "Tennis Ball") ball.AddComponent<TurboBall>().ballRigidbody = ball.GetComponent<Rigidbody>();
		Engine.MakePrefab(ball);
		return ball;
	}

	// A stadium: floor, ground, ceiling and end walls, goals with posts, walls above them, the four
	// columns and the kick-off blocker; volleyball courts have a net, and their goals are the
	// ground of each half.
	static GameObject StadiumPrefab(string name)
	{
		bool volleyball = name.StartsWith("Volleyball");
		float L = name.Contains("Big") ? 20f : 12f, w = 2 * L + 8;
		GameObject stadium = Make(name, typeof(Stadium));
		Stadium s = stadium.GetComponent<Stadium>();
		GameObject container = Child(new GameObject("Container"), stadium, Vector3.zero);
		s.stadiumContainer = container;
		Box("Floor", container, new Vector3(0, -0.5f, 0), new Vector3(40, 1, w), false);
		Box("Ground", container, new Vector3(Ground + 0.5f, 3, 0), new Vector3(1, 8, w), false);
		Box("Ceiling", container, new Vector3(Ceiling - 0.5f, 3, 0), new Vector3(1, 8, w), false);
		Box("WallRed", container, new Vector3(0, 3, L + 2.5f), new Vector3(40, 8, 1), false);
		Box("WallBlue", container, new Vector3(0, 3, -L - 2.5f), new Vector3(40, 8, 1), false);
		if (volleyball)
		{
			// A low net: the serve drops the ball onto its top, within a hero's kick reach.
			Box("Net", container, new Vector3(Ground - 0.4f, 3, 0), new Vector3(0.8f, 8, 0.2f), false);
			s.goalRed = Goal("GoalRed", stadium, new Vector3(Ground - 0.3f, 1.5f, L / 2 + 0.1f), new Vector3(0.6f, 3, L - 0.2f));
			s.goalBlue = Goal("GoalBlue", stadium, new Vector3(Ground - 0.3f, 1.5f, -L / 2 - 0.1f), new Vector3(0.6f, 3, L - 0.2f));
			// Each half's floor marker, lit while its goal's volleyBallCounter is set.
			foreach (GameObject goal in new[] { s.goalRed, s.goalBlue })
				Child(Rendered(goal.name + "FloorHot", 1), goal, Vector3.zero).AddComponent<FloorHot>().goal = goal;
		}
		else
		{
			s.goalRed = Goal("GoalRed", stadium, new Vector3(Ground - 1.5f, 1.5f, L + 1), new Vector3(3, 3, 2));
			s.goalBlue = Goal("GoalBlue", stadium, new Vector3(Ground - 1.5f, 1.5f, -L - 1), new Vector3(3, 3, 2));
			Box("AboveGoalRed", container, new Vector3(Ceiling / 2 + Ground / 2 - 1.65f, 3, L + 1), new Vector3(Ground - Ceiling - 3.3f, 8, 2), false);
			Box("AboveGoalBlue", container, new Vector3(Ceiling / 2 + Ground / 2 - 1.65f, 3, -L - 1), new Vector3(Ground - Ceiling - 3.3f, 8, 2), false);
		}
		s.columnRedLeft = Child(Rendered("ColumnRedLeft", 1), stadium, new Vector3(Ground - 3, 0, L));
		s.columnRedRight = Child(Rendered("ColumnRedRight", 1), stadium, new Vector3(Ground, 0, L));
		s.columnBlueLeft = Child(Rendered("ColumnBlueLeft", 1), stadium, new Vector3(Ground - 3, 0, -L));
		s.columnBlueRight = Child(Rendered("ColumnBlueRight", 1), stadium, new Vector3(Ground, 0, -L));
		// The kick-off blocker is shown and hidden by GameManager. It has no collider: the ball
		// must pass it (the restart rolls the ball into the scorer's half), and the physics
		// stand-in has no layer matrix to let it stop heroes only.
		s.blocker = Child(new GameObject("Blocker"), stadium, Vector3.zero);
		s.ambient = new AudioClip { name = name };
		s.skyBoxMaterial = new Material(Shader.Find("Diffuse"));
		Engine.MakePrefab(stadium);
		return stadium;
	}

	// A goal trigger with its metal (posts) child.
	static GameObject Goal(string name, GameObject stadium, Vector3 position, Vector3 size)
	{
		GameObject goal = Box(name, stadium, position, size, true);
		Goal g = goal.AddComponent<Goal>();
		g.goalMetalObject = Child(Rendered(name + "Metal", 1), goal, Vector3.zero);
		return goal;
	}

	static GameObject Box(string name, GameObject parent, Vector3 position, Vector3 size, bool trigger)
	{
		GameObject go = Child(new GameObject(name), parent, position);
		BoxCollider c = go.AddComponent<BoxCollider>();
		c.size = size;
		c.isTrigger = trigger;
		return go;
	}

	static GameObject Child(GameObject go, GameObject parent, Vector3 localPosition)
	{
		go.transform.parent = parent.transform;
		go.transform.localPosition = localPosition;
		return go;
	}
}
