using UnityEngine;

/// <summary>
/// The game's two scenes, built in code with the values the scene files would hold; prefabs are
/// Engine.Prefab objects outside the scene. Sprites, clips and materials are blank placeholders.
/// </summary>
public static class Scenes {

	public const float GridSize = 2.5f;

	public static void Register() {
		Engine.AddScene("splash", BuildSplash);
		Engine.AddScene("main", BuildMain);
	}

	static GameObject Make(string name, Vector3 position, string tag = "Untagged") {
		GameObject g = new GameObject(name) { tag = tag };
		g.transform.position = position;
		return g;
	}

	static T Sprite<T>(GameObject g) where T : Component {
		g.AddComponent<SpriteRenderer>().sprite = new Sprite { name = g.name };
		return g.AddComponent<T>();
	}

	static GameObject Particles(string name, float time) {
		GameObject particles = Engine.Prefab(name);
		particles.AddComponent<ParticleSystem>();
		particles.AddComponent<DestroyAfter>().time = time;
		return particles;
	}

	static Animator Title(string name, float y, bool isTop) {
		GameObject title = Make(name, new Vector3(0, y, 0));
		Animator animator = title.AddComponent<Animator>();
		title.AddComponent<TitleEntrance>().isTop = isTop;
		return animator;
	}

	static void BuildSplash() {
		GameObject camera = Make("Main Camera", new Vector3(0, 0, -10), "MainCamera");
		camera.AddComponent<Camera>().orthographicSize = 12;

		GameObject background = Make("Background", new Vector3(0, 0, 5));
		SpriteHueShift hue = Sprite<SpriteHueShift>(background);
		hue.stops = new[] { new Color(0.9f, 0.3f, 0.3f), new Color(0.3f, 0.9f, 0.3f), new Color(0.3f, 0.3f, 0.9f) };
		hue.speed = 4;
		background.AddComponent<Spin>().speed = 10;

		Animator title = Title("Title", 6, true);
		GameObject about = Make("About", Vector3.zero);
		Animator pane = about.AddComponent<Animator>();
		about.AddComponent<AboutPanel>();

		SplashController splash = Make("Splash", Vector3.zero).AddComponent<SplashController>();
		splash.paneAnimator = pane;
		splash.exitAnimators = new[] { title };
		splash.backgroundObjects = new[] { background };
	}

	static void BuildMain() {
		// Made first, so that its release handler runs before Level's and an opened link keeps the splash.
		GameObject link = Make("CreditsLink", new Vector3(0, -10, 0));
		link.transform.localScale = new Vector3(6, 1.5f, 1);
		link.AddComponent<PolygonCollider2D>();
		link.AddComponent<CreditsLink>().linkUrl = "https://example.org/credits";

		GameObject tile = Engine.Prefab("Tile");
		Sprite<Entity>(tile);

		GameObject block = Engine.Prefab("Block");
		block.tag = "Block";
		block.AddComponent<PolygonCollider2D>();
		Sprite<Entity>(block).breakParticles = Particles("BlockBreak", 1);

		GameObject level = Make("Level", Vector3.zero);
		Level l = level.AddComponent<Level>();
		TileGrid grid = level.AddComponent<TileGrid>();
		grid.tileObject = tile;
		l.gridSize = GridSize;
		l.gridDimensions = new Vector2(4, 4);
		l.block = block;
		l.minBlocksRange = new[] { 0.1f, 0.2f, 0.3f };
		l.maxBlocksRange = new[] { 0.2f, 0.35f, 0.5f };
		l.restartDelay = 2;
		l.fadeTime = 1;
		l.freezeTime = 0.5f;
		l.kickback = 0.3f;
		l.timeToNinja = 5;
		l.intialFlashInterval = 1;
		l.splashAnimators = new[] { Title("TitleTop", 6, true), Title("TitleBottom", -6, false) };
		l.bounceEnd = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.7f, 1.1f), new Keyframe(1, 1));
		l.bounceStart = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.3f, -0.1f), new Keyframe(1, 1));
		l.textDelta = 8;
		l.botWinText = Text("BottomWin", -1);
		l.botLoseText = Text("BottomLose", -1);
		l.botDrawText = Text("BottomDraw", -1);
		l.topWinText = Text("TopWin", 1);
		l.topLoseText = Text("TopLose", 1);
		l.topDrawText = Text("TopDraw", 1);

		AudioController audio = Make("Audio", Vector3.zero).AddComponent<AudioController>();
		audio.clipNames = new[] { "game_start", "game_end", "next_game", "player_move", "player_bump", "player_rotate", "player_shoot", "smoke_player", "hit_block", "hit_player" };
		audio.clips = new AudioClip[audio.clipNames.Length];
		audio.volume = new float[audio.clipNames.Length];
		for (int i = 0; i < audio.clips.Length; i++) {
			audio.clips[i] = new AudioClip { name = audio.clipNames[i] };
			audio.volume[i] = 1;
		}

		GameObject beam = Engine.Prefab("Beam");
		beam.AddComponent<SpriteRenderer>();
		GameObject beamParticles = Particles("BeamParticles", 1);
		GameObject smoke = Particles("Smoke", 1);
		GameObject projectile = Engine.Prefab("Projectile");
		Sprite<Projectile>(projectile);
		projectile.AddComponent<PolygonCollider2D>();
		projectile.transform.localScale = new Vector3(0.3f, 0.3f, 1);
		GameObject trail = new GameObject("Trail");
		trail.AddComponent<ParticleSystem>();
		trail.transform.parent = projectile.transform;

		l.player1 = Player(1, new Vector3(0, -8, 0), beam, beamParticles, projectile, smoke);
		l.player1StartDirection = new Vector2(0, 1);
		l.player2 = Player(2, new Vector3(0, 8, 0), beam, beamParticles, projectile, smoke);
		l.player2StartDirection = new Vector2(0, -1);

		Make("FrameRate", Vector3.zero).AddComponent<FrameRate>().logFrameRate = 10;
	}

	/// <summary>An end screen text off the board: below it for the bottom player, above it for the top.</summary>
	static Entity Text(string name, float side) {
		GameObject text = Make(name, new Vector3(0, side * 16, 0));
		text.SetActive(false);
		return Sprite<Entity>(text);
	}

	static Player Player(int number, Vector3 position, GameObject beam, GameObject beamParticles, GameObject projectile, GameObject smoke) {
		GameObject g = Make("Player" + number, position, "Player");
		PolygonCollider2D collider = g.AddComponent<PolygonCollider2D>();
		Player p = Sprite<Player>(g);
		p.playerNum = number;
		p.transitionTime = 0.2f;
		p.turnTime = 0.15f;
		p.stillFlickerRate = 0.1f;
		p.stillFlickerTime = 1;
		p.fallTime = 0.5f;
		p.fadeParticles = smoke;
		BeamWeapon beamWeapon = g.AddComponent<BeamWeapon>();
		beamWeapon.beamObject = beam;
		beamWeapon.beamParticleObject = beamParticles;
		beamWeapon.beamTime = 0.3f;
		ProjectileWeapon projectileWeapon = g.AddComponent<ProjectileWeapon>();
		projectileWeapon.projectileObject = projectile;
		projectileWeapon.projectileSpeed = 15;
		projectileWeapon.projectileOffset = 1;

		GameObject shadow = Make("Shadow" + number, position);
		shadow.transform.parent = g.transform;
		SquareShadow square = shadow.AddComponent<SquareShadow>();
		square.shapeCollider = collider;
		square.shadowMaterial = new Material { color = new Color(0, 0, 0, 0.5f) };
		square.shadowAngle = 45;
		square.shadowLength = 0.3f;
		p.shadow = shadow;

		p.moveInstrutions = Hint("MoveHint" + number, p, -1.5f);
		p.shootInstrutions = Hint("ShootHint" + number, p, 1.5f);
		return p;
	}

	static GameObject Hint(string name, Player player, float offset) {
		GameObject hint = Make(name, player.transform.position + Vector3.right * offset);
		Sprite<GUITextureFade>(hint);
		hint.AddComponent<SpriteFollow>().target = player.transform;
		return hint;
	}
}
