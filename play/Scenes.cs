// The scenes "Menus" and "Engine": stands in for the Unity scene and prefab files (objects, components, inspector fields),
// built in code. Art that isn't here is a blank placeholder named after its field (arrays: name_i);
// the data files are read from Data/ beside the program as TextAssets.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

public static class Scenes
{
	public const int BALLS = 7;
	public const int BALLS_THREE = 3;
	public const int ZOMBIES = 16;
	public const int FACES = 3;

	public static void Register()
	{
		Engine.RegisterScene("Menus", BuildMenus);
		Engine.RegisterScene("Engine", BuildEngine);
	}

	////////////////////////////////////////////////////////////////////////////////////////////////
	public static void BuildMenus()
	{
		GameObject menus = new GameObject("MenusScript");
		Music(menus, "menuMelody");
		MenusScript script = menus.AddComponent<MenusScript>();
		script.Font1 = new Font("Font1");
		script.FontWhite = new Font("FontWhite");

		LevelSelector selector = Prefab("LevelSelector").AddComponent<LevelSelector>();
		selector.levelSelectorXML = Data("LevelSelector.xml");
		selector.girl = Sprite("Girl", 4, "0,1,0.3", "2,3,0.15").gameObject;
		selector.destination = Sprite("Destination", 2, "0,1,0.3").gameObject;
		selector.m_imageMenuPlay = Tex("m_imageMenuPlay", Host.WIDTH, Host.HEIGHT);
		script.m_levelSelectorObj = Art(selector).gameObject;

		Art(script);
		Fingers();
	}

	////////////////////////////////////////////////////////////////////////////////////////////////
	public static void BuildEngine()
	{
		// the main camera holds the game (first: the scripts' constructors look for WorldEngine)
		GameObject main = new GameObject("Main Camera");
		main.tag = "MainCamera";
		main.AddComponent<Camera>();
		Music(main, "gameMelody", "shopMelody", "dialogMelody", "fx");
		WorldEngine world = main.AddComponent<WorldEngine>();
		world.Font1 = new Font("Font1");
		world.FontWhite = new Font("FontWhite");

		world.levelsData = new TextAsset[] { Data("Level0.xml"), Data("Level1.xml") };
		world.levelSurvival = Data("Survival.xml");
		world.levels = new GameObject[] { Level() };
		world.dialog = Dialog(world.levelsData.Length);

		world.balls = new GameObject[BALLS];
		for(int i = 0; i < BALLS; i++)
		{
			world.balls[i] = Ball("Ball_" + i);
		}
		world.ballsThree = new GameObject[BALLS_THREE];
		for(int i = 0; i < BALLS_THREE; i++)
		{
			world.ballsThree[i] = Ball("BallThree_" + i);
		}

		world.mainPlayer = Unit<Player>("Player", null, typeof(Animator));
		CharacterController body = world.mainPlayer.AddComponent<CharacterController>();
		body.center = new Vector3(0, 0.5f, 0);
		body.height = 1;
		world.mainEnemies = new GameObject[ZOMBIES];
		for(int i = 0; i < ZOMBIES; i++)
		{
			world.mainEnemies[i] = Unit<Enemy>("Zombie_" + i, "enemy", typeof(Animator));
		}
		world.mainSurvivor = Unit<Survivor>("Survivor", null, typeof(Animation));
		world.mainMine = Unit<Mine>("Mine", null, null);
		world.mainMine.GetComponent<Collider>().isTrigger = true;

		cInterface face = Prefab("Interface").AddComponent<cInterface>();
		face.m_dotEnemyRadar = Sprite<RadarEnemy>("RadarEnemy", 1, "0,0,1").gameObject;
		face.m_dotSurvivorRadar = Sprite<RadarSurvivor>("RadarSurvivor", 1, "0,0,1").gameObject;
		face.m_dotMineRadar = Sprite<RadarMine>("RadarMine", 1, "0,0,1").gameObject;
		face.m_bannerGreen = Sprite("BannerGreen", 2, "0,1,0.2").gameObject;
		face.m_bannerRed = Sprite("BannerRed", 2, "0,1,0.2").gameObject;
		face.m_bannerMorado = Sprite("BannerMorado", 2, "0,1,0.2").gameObject;
		face.m_bannerBlack = Sprite("BannerBlack", 2, "0,1,0.2").gameObject;
		face.m_ballsTextures = Texs("m_ballsTextures", BALLS);
		face.m_zombiesTextures = Texs("m_zombiesTextures", ZOMBIES);
		world.screenInterface = Art(face).gameObject;

		cScreenUpgrade upgrade = Prefab("ScreenUpgrade").AddComponent<cScreenUpgrade>();
		upgrade.m_ballsTextures = Texs("m_ballsTextures", BALLS);
		world.screenUpgrade = Art(upgrade).gameObject;
		world.screenWin = ScreenPrefab<cScreenWin>("ScreenWin");
		world.screenLose = ScreenPrefab<cScreenLose>("ScreenLose");
		world.screenPresentation = ScreenPrefab<cScreenPresentation>("ScreenPresentation");
		world.screenPause = ScreenPrefab<cScreenPause>("ScreenPause");
		world.screenGameEnd = ScreenPrefab<cScreenGameEnd>("ScreenGameEnd");

		world.textWorld = Prefab("TextWorld");
		world.textWorld.AddComponent<TextMesh>();
		world.lightAmbient = Prefab("LightAmbient");
		world.lightAmbient.AddComponent<Light>();
		foreach(FieldInfo f in typeof(WorldEngine).GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			// the rest of the objects (shadow, hearts, arrow, ice cube, explosions, FX, sea): plain prefabs
			if(f.FieldType == typeof(GameObject) && f.GetValue(world) == null)
			{
				f.SetValue(world, Prefab(f.Name));
			}
		}
		Art(world);
		Fingers();
	}

	////////////////////////////////////////////////////////////////////////////////////////////////
	// The level: a wide floor (tagged "floor") whose top is under the player and the zombies (y -8);
	// the level is placed at y -10, the floor's box goes from y -10 to -8.
	private static GameObject Level()
	{
		GameObject level = new GameObject("Level_0");
		GameObject floor = new GameObject("Floor");
		floor.tag = "floor";
		floor.transform.parent = level.transform;
		BoxCollider box = floor.AddComponent<BoxCollider>();
		box.size = new Vector3(1000, 2, 1000);
		box.center = new Vector3(0, 1, 0);
		Engine.MakePrefab(level);
		return level;
	}

	private static GameObject Ball(string _name)
	{
		GameObject ball = Prefab(_name);
		ball.AddComponent<Ball>();
		return ball;
	}

	// A character: its script, a body (Rigidbody and collider), a "Model" child with its animation
	private static GameObject Unit<T>(string _name, string _tag, Type _animation) where T : Component
	{
		GameObject unit = new GameObject(_name);
		if(_tag != null)
		{
			unit.tag = _tag;
		}
		if(typeof(T) != typeof(Player))
		{
			unit.AddComponent<Rigidbody>();
			BoxCollider box = unit.AddComponent<BoxCollider>();
			box.center = new Vector3(0, 0.5f, 0);
		}
		unit.AddComponent<T>();
		if(_animation != null)
		{
			GameObject model = new GameObject("Model");
			model.transform.parent = unit.transform;
			model.AddComponent(_animation);
		}
		Engine.MakePrefab(unit);
		return unit;
	}

	private static GameObject Dialog(int _levels)
	{
		Dialog dialog = Prefab("Dialog").AddComponent<Dialog>();
		dialog.prota = Texs("prota", FACES);
		dialog.doctor = Texs("doctor", FACES);
		dialog.survivor = Texs("survivor", FACES);
		dialog.michael = Texs("michael", FACES);
		dialog.levelsDataBegin = new TextAsset[_levels];
		dialog.levelsDataEnd = new TextAsset[_levels];
		for(int i = 0; i < _levels; i++)
		{
			dialog.levelsDataBegin[i] = Data("Dialogs/Level" + i + "Begin.xml");
			dialog.levelsDataEnd[i] = Data("Dialogs/Level" + i + "End.xml");
		}
		dialog.tutorialShop = Data("Dialogs/Shop.xml");
		dialog.tutorialSurvivalShop = Data("Dialogs/SurvivalShop.xml");
		dialog.tutorialSurvival = Data("Dialogs/Survival.xml");
		dialog.tutorialSurvivor = Data("Dialogs/Survivor.xml");
		dialog.tutorialBallExtraPress = Data("Dialogs/BallExtra.xml");
		dialog.tutorialBallGuided = Data("Dialogs/BallGuided.xml");
		return Art(dialog).gameObject;
	}

	private static GameObject ScreenPrefab<T>(string _name) where T : Component
	{
		return Art(Prefab(_name).AddComponent<T>()).gameObject;
	}

	// A sprite: its frames (blank) and its animations "first,last,delay", in the order of their ids
	private static FrameSprite Sprite(string _name, int _frames, params string[] _animations)
	{
		return Sprite<FrameSprite>(_name, _frames, _animations);
	}

	private static T Sprite<T>(string _name, int _frames, params string[] _animations) where T : FrameSprite
	{
		T sprite = Prefab(_name).AddComponent<T>();
		sprite.images = Texs(_name, _frames);
		sprite.animations = _animations;
		return sprite;
	}

	// The object FingerGestures lives on
	private static void Fingers()
	{
		GameObject fingers = new GameObject("FingerGestures");
		fingers.tag = "FingerGesturesTag";
		fingers.AddComponent<FingerGestures>();
	}

	////////////////////////////////////////////////////////////////////////////////////////////////
	// A prefab: made out of the scene (only clones of it live in the scene)
	private static GameObject Prefab(string _name)
	{
		GameObject go = new GameObject(_name);
		Engine.MakePrefab(go);
		return go;
	}

	// Fills the script's unset art fields (textures, skins, clips) with blanks named after the fields
	private static T Art<T>(T _script) where T : Component
	{
		foreach(FieldInfo f in _script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if(f.GetValue(_script) != null)
			{
				continue;
			}
			if(f.FieldType == typeof(Texture2D))
			{
				f.SetValue(_script, Tex(f.Name));
			}
			else if(f.FieldType == typeof(GUISkin))
			{
				GUISkin skin = new GUISkin();
				skin.name = f.Name;
				f.SetValue(_script, skin);
			}
			else if(f.FieldType == typeof(AudioClip))
			{
				f.SetValue(_script, Clip(f.Name));
			}
		}
		return _script;
	}

	private static Texture2D Tex(string _name, int _width = 256, int _height = 256)
	{
		return new Texture2D(_name, _width, _height);
	}

	private static AudioClip Clip(string _name)
	{
		AudioClip clip = new AudioClip();
		clip.name = _name;
		return clip;
	}

	// The music players, one a clip
	private static void Music(GameObject _object, params string[] _clips)
	{
		foreach(string name in _clips)
		{
			_object.AddComponent<AudioSource>().clip = Clip(name);
		}
	}

	private static Texture2D[] Texs(string _name, int _count)
	{
		Texture2D[] textures = new Texture2D[_count];
		for(int i = 0; i < _count; i++)
		{
			textures[i] = Tex(_name + "_" + i);
		}
		return textures;
	}

	// A data file shipped beside the program (Data/)
	private static TextAsset Data(string _file)
	{
		return TextAsset.FromFile(Path.Combine(AppContext.BaseDirectory, "Data", _file));
	}
}
