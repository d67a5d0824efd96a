// The engine's part: builds the game's scene in code, as a loaded scene would be (missing art is a blank
// placeholder: empty objects, boxes with a BoxCollider), and wires the scene's buttons to the scripts' handlers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using BradaVik.Level;
using BradaVik.Recycle;

/// <summary>
/// Builds a whole game scene in code and hands back handles to its main pieces. Every scene button
/// is registered as a named action in Buttons, and most of those actions check what is showing at
/// the moment of the press before they call the game's handler.
/// </summary>
public class GameScene
{
	public GameManager Manager;
	public PlayerControl Player;
	public LevelManager Level;
	public HUD Hud;
	public GameObject Canvas, MainMenu, Intro, PausePanel;
	/// <summary>
	/// Keyed by button name. Button overwrites any existing entry, so registering the same name
	/// twice keeps only the last action.
	/// </summary>
	public readonly Dictionary<string, Action> Buttons = new Dictionary<string, Action>();

	/// <summary>
	/// DeclaredOnly limits each lookup to the fields a type declares itself. That is why Set and
	/// Fill walk up the BaseType chain by hand.
	/// </summary>
	static readonly BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
	/// <summary>
	/// The layer indices are looked up once, when the class is first used, before any scene is
	/// built.
	/// </summary>
	static int obstacle = LayerMask.NameToLayer("Obstacle"), childObstacle = LayerMask.NameToLayer("ChildObstacle"),
		powerupLayer = LayerMask.NameToLayer("Powerup"), npcLayer = LayerMask.NameToLayer("NPCLayer");

	/// <summary>
	/// Build runs between EngineHost.BeginScene and EngineHost.EndScene, so every object it creates
	/// is made inside that bracket.
	/// </summary>
	public static GameScene Load()
	{
		var s = new GameScene();
		EngineHost.BeginScene();
		s.Build();
		EngineHost.EndScene();
		return s;
	}

	// ---- small scene helpers ----
	static GameObject Obj(string name, Transform parent = null, bool active = true, bool ui = false)
	{
		// UI objects get a RectTransform when they are created, so any UI component added later
		// finds one already present.
		var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
		// Passing false keeps the child's local position, rotation and scale instead of its world
		// ones.
		if (parent != null) go.transform.SetParent(parent, false);
		go.SetActive(active);
		return go;
	}

	static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

	/// <summary>
	/// The object has no parent. Its components are added before MarkPrefab, so they count as part
	/// of the prefab.
	/// </summary>
	static GameObject Prefab(string name, bool ui = false, params Type[] components)
	{
		var go = Obj(name, null, true, ui);
		foreach (var t in components) go.AddComponent(t);
		EngineHost.MarkPrefab(go);
		return go;
	}

	/// <summary>
	/// The collider size is in the object's local units, and the layer is set only on this object,
	/// not on its parent.
	/// </summary>
	static GameObject Box(string name, Transform parent, Vector3 pos, Vector3 size, int layer)
	{
		var go = Obj(name, parent);
		go.transform.localPosition = pos;
		go.layer = layer;
		Add<BoxCollider>(go).size = size;
		return go;
	}

	/// <summary>
	/// Fill uses this to decide whether a placeholder child needs a RectTransform.
	/// </summary>
	static bool IsUi(Type t)
	{
		return t == typeof(Text) || t == typeof(Image) || t == typeof(CanvasGroup) || t == typeof(RectTransform)
			|| t == typeof(Slider) || t == typeof(Toggle) || t == typeof(Canvas);
	}

	/// <summary>
	/// Searches from the runtime type upward, so a field in a derived type hides a base field of
	/// the same name. A misspelled name throws here, while the scene is being built. A value of the
	/// wrong type makes SetValue throw instead.
	/// </summary>
	static void Set(Component c, string field, object value)
	{
		for (Type t = c.GetType(); t != null; t = t.BaseType)
		{
			var f = t.GetField(field, All);
			if (f != null) { f.SetValue(c, value); return; }
		}
		throw new ArgumentException(c.GetType().Name + " has no field " + field);
	}

	// Fills every serialized field still empty with a placeholder of its type: a child object holding that component,
	// a prefab where the field names one, a blank material or sprite.
	static void Fill(Component c)
	{
		// Stops at MonoBehaviour, so fields declared by MonoBehaviour or the engine's base types
		// are never filled.
		for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
			foreach (var f in t.GetFields(All))
			{
				// Skips static fields, private fields without SerializeField, and anything already
				// non-null. Fields assigned before Fill are therefore kept. Value-type fields come
				// back boxed and never null, so they are always skipped.
				if (f.IsStatic || (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) || f.GetValue(c) != null) continue;
				Type ft = f.FieldType;
				// Decided by name alone. For example, "oneCreditImagePrefab" contains "prefab",
				// ignoring case, and "hitParticles" ends with "Particles"; both get a separate
				// prefab instead of a child object.
				bool prefab = f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 || f.Name.EndsWith("Particles");
				object v = null;
				// Strings, arrays and any other field types are left null.
				if (ft == typeof(Material)) v = new Material();
				else if (ft == typeof(Sprite)) v = new Sprite();
				else if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
				{
					// A placeholder that is not a prefab becomes a direct child of the component's
					// object, named after the field. That is what lets Hide find it later by the
					// field's name.
					GameObject go = prefab ? Prefab(f.Name) : Obj(f.Name, c.transform, true, IsUi(ft));
					// A Transform or RectTransform field gets the object's existing transform,
					// since every object already has one. Any other component type is added to the
					// object.
					v = ft == typeof(GameObject) ? go : ft == typeof(Transform) || ft == typeof(RectTransform) ? (object)go.transform : go.AddComponent(ft);
				}
				if (v != null) f.SetValue(c, v);
			}
	}

	/// <summary>
	/// Checks for an existing component first. Ui&lt;RectTransform&gt; therefore returns the
	/// RectTransform that Obj already created instead of adding a second one.
	/// </summary>
	static T Ui<T>(string name, Transform parent, bool active = true) where T : Component
	{
		var go = Obj(name, parent, active, true);
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	// The live component of a type, the newest first (popups are made at run time from their prefabs).
	public static T Live<T>() where T : Component
	{
		// Scans backwards, so the object created most recently wins. Objects inactive in the
		// hierarchy are skipped, and null is returned when nothing matches.
		var objects = EngineHost.Objects;
		for (int i = objects.Count - 1; i >= 0; i--)
			if (objects[i].activeInHierarchy && objects[i].GetComponent<T>() != null) return objects[i].GetComponent<T>();
		return null;
	}

	void Button(string name, Action action) { Buttons[name] = action; }

	// The newest open popup that is not closing: only its buttons take taps.
	static Popup TopPopup()
	{
		// Expects an Animator on every Popup, which PopupPrefab provides. A popup whose layer-0
		// state is "Close" counts as already closing and is passed over.
		var objects = EngineHost.Objects;
		for (int i = objects.Count - 1; i >= 0; i--)
		{
			var p = objects[i].GetComponent<Popup>();
			if (p != null && objects[i].activeInHierarchy && !p.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Close")) return p;
		}
		return null;
	}

	// A component of the top popup, unless a panel over it is faded out (its CanvasGroup blocks no raycasts: a shop tab not shown).
	static T OnTop<T>() where T : Component
	{
		// Takes the first T found under the top popup. Returns null when there is no popup, no T,
		// or when an ancestor of that T blocks taps.
		var c = TopPopup()?.GetComponentsInChildren<T>().FirstOrDefault();
		return c != null && Tappable(c.transform) ? c : null;
	}

	/// <summary>
	/// Walks up to the root. Any ancestor whose CanvasGroup has blocksRaycasts false makes the
	/// object untappable, and reaching a null parent ends the walk with true.
	/// </summary>
	static bool Tappable(Transform t) { return t == null || ((t.GetComponent<CanvasGroup>() == null || t.GetComponent<CanvasGroup>().blocksRaycasts) && Tappable(t.parent)); }

	/// <summary>
	/// Registers prefix plus name; for example "relive-" and "now" give "relive-now". The component
	/// is looked up at press time, so the action always works on whichever popup is on top when the
	/// button is pressed.
	/// </summary>
	void Popup<T>(string prefix, params (string name, Action<T> act)[] buttons) where T : Component
	{
		foreach (var b in buttons)
			Button(prefix + b.name, () => { var p = OnTop<T>(); if (p == null) Console.WriteLine("(not shown)"); else b.act(p); });
	}

	static void Hide(Component owner, params string[] children)
	{
		// A plain name only searches direct children. A missing child makes Find return null and
		// the call throw.
		foreach (var name in children) owner.transform.Find(name).gameObject.SetActive(false);
	}

	/// <summary>
	/// Expects the Popup on the same object as the given component.
	/// </summary>
	static void Close(Component c) { c.GetComponent<Popup>().Close(); }

	// A group of toggles on a popup: pressing one turns it on and the others off, each one that changes calls its handler.
	void ToggleGroup<T>(params (string name, Func<T, Toggle> toggle, Action<T, bool> changed)[] group) where T : Component
	{
		// Each pressed name gets an action that runs the whole group. Handlers are called in group
		// order, not with the pressed toggle first.
		Popup<T>("", group.Select(pressed => (pressed.name, (Action<T>)(owner =>
		{
			// Pressing a toggle that is already on does nothing, so the group can never end up
			// with every toggle off.
			if (pressed.toggle(owner).isOn) return;
			foreach (var other in group)
			{
				// Example: characters is on and tab-items is pressed. Characters is switched off
				// and CharacterButtonPressed(false) runs, then items is switched on and
				// ItemsButtonPressed(true) runs. The tabs that were already off are skipped.
				bool on = other.name == pressed.name;
				if (other.toggle(owner).isOn == on) continue;
				other.toggle(owner).isOn = on;
				// A null handler is allowed. Pressing control-touch, for instance, still switches
				// tilt off and calls SetControlMode(false) on tilt's behalf.
				other.changed?.Invoke(owner, on);
			}
		}))).ToArray());
	}

	/// <summary>
	/// The background is its own prefab and starts fully transparent.
	/// </summary>
	GameObject PopupPrefab(string name, Action<GameObject> build)
	{
		var go = Obj(name, null, true, true);
		var background = Prefab(name + "Background", true, typeof(CanvasGroup));
		background.GetComponent<CanvasGroup>().alpha = 0;
		Add<Popup>(go).backgroundScreen = background;
		var anim = Add<Animator>(go);
		// Starts in "Open". TopPopup only treats a popup as closing once its state is "Close".
		anim.defaultState = "Open";
		// The build callback runs before MarkPrefab, so everything it adds becomes part of the
		// popup prefab.
		build(go);
		EngineHost.MarkPrefab(go);
		return go;
	}

	// ---- the scene ----
	void Build()
	{
		var cam = Obj("Main Camera");
		Add<Camera>(cam);
		// Canvas holds the object, while the local canvas holds the Canvas component that the
		// manager and the relive popup receive.
		Canvas = Obj("Canvas", null, true, true);
		var canvas = Add<Canvas>(Canvas);
		Transform ui = Canvas.transform;

		var datasObj = Obj("GameDatas");
		var datas = Add<GameDatas>(datasObj);
		var managerObj = Obj("GameManager");
		Manager = Add<GameManager>(managerObj);
		Add<PowerupManager>(Obj("PowerupManager"));

		// Screens on the canvas.
		MainMenu = Obj("MainMenu", ui, false, true);
		var menuCommander = Add<MenuCommander>(MainMenu);
		// The HUD starts inactive. The start button is what shows it.
		var hudObj = Obj("HUD", ui, false, true);
		Hud = Add<HUD>(hudObj);
		// These HUD fields are set by name through reflection before Fill runs, so Fill leaves
		// them in place.
		Set(Hud, "uiCamera", cam.GetComponent<Camera>());
		// Creates five life images, Life1 to Life5, as direct children of the HUD. The screen
		// printout counts the active ones.
		Set(Hud, "activeLifeImages", Enumerable.Range(1, 5).Select(i => Obj("Life" + i, hudObj.transform, true, true)).ToArray());
		Set(Hud, "inActiveLifeImages", Enumerable.Range(1, 5).Select(i => Obj("EmptyLife" + i, hudObj.transform, true, true)).ToArray());
		Set(Hud, "oneCreditImagePrefab", Prefab("OneCoinImage", true));
		Set(Hud, "manyCreditImagePrefab", Prefab("ManyCoinsImage", true));
		Set(Hud, "lifeImagePrefab", Prefab("LifeImage", true));
		Set(Hud, "addCreditTextPrefab", Prefab("AddCoinText", true, typeof(Text)));
		// StartPowerUp later finds the four button images in this panel by name.
		var startPanel = Ui<CanvasGroup>("startPowerupButtons", hudObj.transform);
		Set(Hud, "startPowerupButtons", startPanel);
		// Names are joined from parts; "superMode" gives superModeNumText and
		// superModeButtonImage. Set throws if the HUD lacks either field.
		foreach (var kind in new[] { "superMode", "invisibleMode", "doubleCreditMode", "magnetMode" })
		{
			Set(Hud, kind + "NumText", Ui<Text>(kind + "NumText", startPanel.transform));
			Set(Hud, kind + "ButtonImage", Ui<Image>(kind + "ButtonImage", startPanel.transform));
		}
		Fill(Hud);
		// Must run after Fill, because most of these children exist only once Fill has made them.
		// Hiding startPowerupButtons means the power-up buttons refuse taps until the panel is
		// shown again.
		Hide(Hud, "superModeIcon", "invisibleModeIcon", "magnetModeIcon", "doubleCreditModeIcon", "LeftButton", "RightButton", "startPowerupButtons", "creditTextTemplete");
		var infoPopup = Ui<RectTransform>("InfoPopup", ui);
		var infoText = Ui<Text>("InfoText", infoPopup);
		var infoEffect = Obj("InfoEffect", infoPopup, false, true);
		var frozen = Ui<Image>("FrozenScreen", ui);
		// White with alpha 0, so the frozen screen starts invisible.
		frozen.color = new Color(1, 1, 1, 0);
		var fade = Ui<CanvasGroup>("FadeScreen", ui);
		Intro = Obj("Intro", ui, false, true);
		var cg1 = Ui<Image>("cg1", Intro.transform);
		// Only cg1 starts active; cg2 and cg3 start hidden.
		var cg2 = Ui<Image>("cg2", Intro.transform, false);
		var cg3 = Ui<Image>("cg3", Intro.transform, false);
		PausePanel = Obj("PausePanel", ui, false, true);
		// The pause panel has its own MenuCommander, which the resume and quit buttons call.
		var pauseCommander = Add<MenuCommander>(PausePanel);

		// The popups.
		GameObject buyCredit = PopupPrefab("CoinShopPopup", p =>
		{
			var coinShop = Add<CreditShopPopup>(p);
			coinShop.shopPopup = Add<CanvasGroup>(p);
			Fill(coinShop);
			Hide(coinShop, "stackCrystalsImage", "sackCrystalsImage", "boxCrystalsImage");
			Fill(Add<CreditShopPriceHandler>(p));
		});
		GameObject gameOver = PopupPrefab("GameOverPopup", p =>
		{
			Fill(Add<GameOverPopup>(p));
			Hide(p.transform, "newRecordTextObj", "newGolemRecordTextObj", "newRecordObj");
			// An animation event on the Open state, at 0.5, calls PlayScoreText.
			p.GetComponent<Animator>().AddEvent("Open", 0.5f, "PlayScoreText");
		});
		GameObject relive = PopupPrefab("RelivePopup", p =>
		{
			var q = Add<queryRelivePopup>(p);
			// The relive popup points at the Popup on its own object, the one PopupPrefab added.
			q.currentPopup = p.GetComponent<Popup>();
			q.buyCreditPrefab = buyCredit;
			q.mainCanvas = canvas;
			Fill(q);
		});
		GameObject deferredOk = PopupPrefab("PurchaseDeferredSuccessPopup", p => Ui<Text>("Message", p.transform).text = "Your purchase went through.");
		GameObject deferredFailed = PopupPrefab("PurchaseDeferredFailedPopup", p => Ui<Text>("Message", p.transform).text = "Your purchase failed.");
		GameObject shop = PopupPrefab("ShopPopup", p =>
		{
			var sm = Add<ShopMenuPopup>(p);
			sm.shopPopup = Add<CanvasGroup>(p);
			Fill(sm);
			Hide(sm, "stackCrystalsImage", "sackCrystalsImage", "boxCrystalsImage");
			// Each tab panel gets a Toggle, and only the character panel starts on. This matches
			// the single-on rule that ToggleGroup keeps.
			foreach (var panel in new[] { sm.characterPanel, sm.itemsPanel, sm.upgradePanel, sm.crystalsPanel }) Add<Toggle>(panel.gameObject).isOn = panel == sm.characterPanel;
			var chars = sm.characterPanel.gameObject.AddComponent<CharacterScrollController>();
			chars.buyCreditPrefab = buyCredit;
			// Five scroll items and five character models, indexed 0 to 4. The models start
			// inactive under the shop's characterModels.
			chars.scrollItems = Enumerable.Range(0, 5).Select(i => Ui<RectTransform>("CharacterItem" + i, chars.transform)).ToArray();
			chars.characterObjs = Enumerable.Range(0, 5).Select(i => Obj("CharacterModel" + i, sm.characterModels.transform, false)).ToArray();
			chars.nameText = Ui<Text>("nameText", chars.transform);
			chars.infoText = Ui<Text>("infoText", chars.transform);
			// Each text gets its own Localize component on the same object.
			chars.nameTextLoc = chars.nameText.gameObject.AddComponent<I2.Loc.Localize>();
			chars.infotextLoc = chars.infoText.gameObject.AddComponent<I2.Loc.Localize>();
			chars.priceInfoObj = Obj("priceInfoObj", chars.transform, true, true);
			chars.priceInfoText = Ui<Text>("priceInfoText", chars.priceInfoObj.transform);
			Fill(chars);
			var items = sm.itemsPanel.gameObject.AddComponent<ItemsPanelController>();
			items.buyCreditPrefab = buyCredit;
			Fill(items);
			// The coins tab gets its own price handler, separate from the coin shop popup's
			// handler.
			Fill(Add<CreditShopPriceHandler>(sm.crystalsPanel.gameObject));
			var upgrades = sm.upgradePanel.gameObject.AddComponent<UpgradeController>();
			upgrades.buyCreditPrefab = buyCredit;
			Fill(upgrades);
		});
		// The settings popup carries its own MenuCommander, which Commander fetches for every
		// settings button.
		GameObject settings = PopupPrefab("SettingsPopup", p => { Fill(Add<SettingMenu>(p)); Add<MenuCommander>(p); });

		// The game's managers.
		Manager.mainCanvas = canvas;
		Manager.HudScreen = Hud;
		Manager.CGScreen = Intro;
		Manager.MainMenuScreen = MainMenu;
		Manager.gameOverPrefab = gameOver;
		Manager.QueryRelivePopupPrefab = relive;
		Manager.purchaseDeferredSuccessPrefab = deferredOk;
		Manager.purchaseDeferredFailedPrefab = deferredFailed;
		Manager.buyCreditPrefab = buyCredit;
		Manager.cg1 = cg1; Manager.cg2 = cg2; Manager.cg3 = cg3;
		Manager.frozenScreenImage = frozen;
		Manager.infoPopup = infoPopup;
		Manager.infoText = infoText;
		Manager.infoPopupEffect = infoEffect;
		Manager.crashScreenEffect = Obj("CrashScreenEffect", ui, true, true);
		Manager.snowEffect = Obj("SnowEffect");
		// Set by name through reflection rather than by direct assignment.
		Set(Manager, "fadeScreen", fade);
		// The screen printout reports the skybox by name, so these names are what shows there.
		Set(Manager, "skyboxMats", new[] { new Material { name = "DaySky" }, new Material { name = "DuskSky" }, new Material { name = "NightSky" } });

		// The pickups and the level pieces.
		GameObject Pickup<T>(string name, int layer, int bonus) where T : Powerup
		{
			// The pickup's layer comes from the caller. The bonus amount and audio name are set
			// before Fill, so Fill keeps them.
			var go = Prefab(name);
			go.layer = layer;
			var p = Add<T>(go);
			p.bonusAmount = bonus;
			p.audioName = name;
			Fill(p);
			return go;
		}
		// Order matters: [0] coin with bonus 1, [1] double credit with bonus 5, [2] magnet with
		// bonus 5.
		datas.powerUpPrefabs = new[] { Pickup<CreditPowerUp>("Coin", powerupLayer, 1), Pickup<DoubleCreditPowerUp>("DoubleCredit", powerupLayer, 5), Pickup<MagnetPowerUp>("Magnet", powerupLayer, 5) };

		// Collects every level prefab in creation order. They become Level.piecePrefabs further
		// down.
		var pieces = new List<GameObject>();
		void Piece(string name, Vector3 size, Action<GameObject> build = null)
		{
			// Every piece is on the Obstacle layer. A zero size means the root gets no collider.
			var go = Prefab(name);
			go.layer = obstacle;
			if (size != Vector3.zero) Add<BoxCollider>(go).size = size;
			build?.Invoke(go);
			pieces.Add(go);
		}
		// The shared collider size: 2 wide, 12 high, 2 deep.
		Vector3 tall = new Vector3(2, 12, 2);
		Piece("Obstacle", tall);
		// This root has no collider. Its only collider is on a child on the ChildObstacle layer.
		var parent = Prefab("ChildObstaclePiece");
		Box("ChildObstacle", parent.transform, Vector3.zero, tall, childObstacle);
		pieces.Add(parent);
		var coins = Prefab("CoinRow");
		// The coin row picks its position group at random.
		var spawner = Add<PowerupSpawner>(coins);
		spawner.powerUpPosGroupSelectMethod = PowerUpPosGroupSelectMethod.UseRandom;
		pieces.Add(coins);
		// The NPC pickups join the level pieces on the NPC layer. The snowman's bonus is 10, and
		// the others' is 5.
		foreach (var npc in new[] { Pickup<SnowmanNPCPowerup>("Snowman", npcLayer, 10), Pickup<HPNPCPowerUp>("HPNPC", npcLayer, 5),
			Pickup<InvisibleNPCPowerUp>("InvisibleNPC", npcLayer, 5), Pickup<ShieldNPCPowerUp>("ShieldNPC", npcLayer, 5) })
			pieces.Add(npc);
		// Parts inside a piece are on the ChildObstacle layer; the slide's walls are the piece's own colliders.
		Piece("SlidePiece", Vector3.zero, go =>
		{
			// The sliding part is a child on the ChildObstacle layer. The root gets two tall
			// colliders, centred at x = -8 and x = 8.
			var slide = Add<Slide>(Box("Slider", go.transform, Vector3.zero, tall, childObstacle));
			slide.slideSpeed = 6; slide.pingPongMode = true;
			foreach (float x in new[] { -8f, 8f }) { var wall = Add<BoxCollider>(go); wall.center = new Vector3(x, 0, 0); wall.size = tall; }
		});
		Piece("SlideJumpPiece", tall, go => { var j = Add<SlideJump>(go); j.slideSpeed = 4; j.jumpSpeed = 8; j.gravity = 20; j.slideWaitTime = 0.5f; j.endPos = new Vector3(6, 0, 0); j.pingPongMode = true; });
		// The plank is a child, and its motion offset is 6 units along +x.
		Piece("SlideMotionPiece", Vector3.zero, go => Add<SlideMotion>(Box("Plank", go.transform, Vector3.zero, tall, childObstacle)).offset = Vector3.right * 6);
		Piece("RotateSlidePiece", tall, go => { var r = Add<RotateSlide>(go); r.motionType = MotionType.PingPong; r.rotationAxis = Vector3.forward; r.slideAxis = Vector3.right; r.radius = 1; r.rotateSpeed = 90; r.peroidTimeLength = 2; });
		Piece("SelfRotatePiece", tall, go => { var r = Add<SelfRotate>(go); r.rotateAxis = Vector3.up; r.speed = 90; });
		Piece("PullDownRotationPiece", tall, go => Add<PullDownRotation>(go).offset = Vector3.forward * 60);
		Piece("RandomScalerPiece", tall, go => { var r = Add<RandomScaler>(go); r.minScale = Vector3.one * 0.5f; r.maxScale = Vector3.one * 1.5f; r.scaleMotion = true; r.scaleDuration = 1; });
		Piece("RandomScalerPosPiece", tall, go => { var r = Add<RandomScalerPos>(go); r.needScale = true; r.minScale = Vector3.one * 0.5f; r.maxScale = Vector3.one * 1.5f; });
		Piece("ScaleMotionPiece", tall, go => Add<ScaleMotion>(go).duration = 1);
		Piece("PlatformRaisingPiece", tall, go => Add<PlatformRaisingController>(go));
		Piece("PlaneCubePiece", new Vector3(4, 1, 4), go => Add<PlaneCubeController>(go));
		Piece("PendulumPiece", Vector3.zero, go =>
		{
			var pendulum = Add<Pendulum>(go);
			// The bob hangs 4 units below the pivot. PendulumDestroy on the bob refers back to the
			// pendulum that moves it.
			var bob = Box("Bob", go.transform, Vector3.down * 4, tall, childObstacle);
			pendulum.Bob = bob.transform;
			Add<PendulumDestroy>(bob).pendulum = pendulum;
		});
		// The Animator and PeopleActionController sit on the same object.
		Piece("PeoplePiece", tall, go => Add<Animator>(go).gameObject.AddComponent<PeopleActionController>());
		Piece("SignalPiece", tall, go => Add<SignalController>(go));
		Level = Add<LevelManager>(Obj("LevelManager"));
		Level.piecePrefabs = pieces.ToArray();

		// The character.
		var playerObj = Obj("Player");
		Player = playerObj.AddComponent<PlayerControl>();
		Player.playerShell = Obj("PlayerShell", playerObj.transform).transform;
		// Five character prefabs, Character0 to Character4. Each has an Animator starting in
		// "Idle" and a MeshRenderer whose shared material is its own normal material.
		Player.playerPrefabs = Enumerable.Range(0, 5).Select(i =>
		{
			var model = Prefab("Character" + i);
			Add<Animator>(model).defaultState = "Idle";
			var render = Add<PlayerMeshRenderHandler>(model);
			render.renderer = Add<MeshRenderer>(model);
			render.normalMat = new Material { name = "Character" + i };
			render.renderer.sharedMaterial = render.normalMat;
			return model;
		}).ToArray();
		// The shield and its particles start as inactive children. They are set before Fill so
		// that Fill keeps them.
		Set(Player, "shield", Obj("Shield", playerObj.transform, false));
		Set(Player, "shieldPartical", Add<ParticleSystem>(Obj("ShieldParticles", playerObj.transform, false)));
		Player.invisibleMat = new Material { name = "Invisible" };
		Fill(Player);
		// Passed to the manager only after the player and the level exist.
		Set(Manager, "player", Player);
		Set(Manager, "levelManager", Level);

		// Buttons: each calls what the scene's button calls, and shows or hides what the button shows or hides.
		Button("skip", () => { if (Intro.activeSelf) Manager.CGSkipButtonPressed(); else Console.WriteLine("(not shown)"); });
		// A screen's buttons take taps only while it shows and no popup is open over it.
		Action Uncovered(GameObject screen, Action pressed) => () => { if (screen.activeSelf && TopPopup() == null) pressed(); else Console.WriteLine("(not shown)"); };
		// Hides the menu and shows the HUD before telling the manager that the game starts.
		Button("start", Uncovered(MainMenu, () => { MainMenu.SetActive(false); Hud.gameObject.SetActive(true); Manager.OnStartGamePressed(); }));
		Button("achievements", Uncovered(MainMenu, menuCommander.ShowAchievement));
		Button("rank", Uncovered(MainMenu, menuCommander.ShowRank));
		Button("coins", Uncovered(MainMenu, menuCommander.ShowBuyCreditPopup));
		Button("punch", Uncovered(MainMenu, menuCommander.PlayPunchSound));
		// Two objects are named "SettingsButton": one under the main menu and one under the pause
		// panel, each with its own opener.
		var shopOpener = Add<PopupOpener>(Obj("ShopButton", MainMenu.transform, true, true));
		shopOpener.popupPrefab = shop;
		var settingsOpener = Add<PopupOpener>(Obj("SettingsButton", MainMenu.transform, true, true));
		settingsOpener.popupPrefab = settings;
		var pauseSettingsOpener = Add<PopupOpener>(Obj("SettingsButton", PausePanel.transform, true, true));
		pauseSettingsOpener.popupPrefab = settings;
		Button("shop", Uncovered(MainMenu, shopOpener.OpenPopup));
		// Picks the pause panel's opener while that panel shows, otherwise the main menu's. Either
		// way the chosen screen must be uncovered.
		Button("settings", () => (PausePanel.activeSelf ? Uncovered(PausePanel, pauseSettingsOpener.OpenPopup) : Uncovered(MainMenu, settingsOpener.OpenPopup))());
		// The pause panel is only shown while playing, but PauseGame is called in every state.
		Button("pause", () => { if (GameManager.CurrentState == GameManager.GameState.Playing) PausePanel.SetActive(true); Manager.PauseGame(); });
		Button("resume", Uncovered(PausePanel, () => { PausePanel.SetActive(false); pauseCommander.ResumeGame(); }));
		Button("quit", Uncovered(PausePanel, () => { PausePanel.SetActive(false); pauseCommander.PauseToMainMenu(); }));
		// The start power-up buttons take a tap only while their panel shows and the button is not dimmed.
		Action StartPowerUp(string image, Action pressed) => () =>
		{
			// A dimmed button has raycastTarget off and ignores the press. Unlike the other
			// buttons, this prints nothing when the press is refused.
			if (startPanel.gameObject.activeSelf && startPanel.transform.Find(image).GetComponent<Image>().raycastTarget) pressed();
		};
		// The image names match the ones set on the HUD earlier: "superMode" plus "ButtonImage".
		Button("super", StartPowerUp("superModeButtonImage", Hud.SuperModeButtonPressed));
		Button("invisible", StartPowerUp("invisibleModeButtonImage", Hud.InvisibleModeButtonPressed));
		Button("double", StartPowerUp("doubleCreditModeButtonImage", Hud.DoubleCreditModeButtonPressed));
		Button("magnet", StartPowerUp("magnetModeButtonImage", Hud.MagnetModeButtonPressed));
		// Only acts when the HUD reports the dash button as available.
		Button("dash", () => { if (Hud.GetDashButtonStatus()) Player.EnterSuperModeButtonPressed(); });
		Button("dashing", Player.EnterDashingMode);
		// Each press creates a new CreditMultiplier and applies it.
		Button("multiplier", () => new CreditMultiplier().Apply());
		Button("sky", GameManager.SetRandomColor);
		Button("gamecenter", GameManager.IOSSubmitScore);
		// Closes whichever popup is on top, and does nothing when no popup is open.
		Button("close", () => TopPopup()?.Close());
		// "now" closes the popup before reviving. "ad" works only while the reward-ads button
		// shows.
		Popup<queryRelivePopup>("relive-", ("now", q => { Close(q); Manager.OnReliveGamePressed(); }), ("coins", q => q.OnReliveWithCreditPressed()), ("ad", q => { if (q.rewardAdsButton.activeSelf) q.OnReliveWithAdsPressed(); }),
			("cancel", q => { Close(q); q.OnCancelPressed(); }));
		Popup<GameOverPopup>("gameover-", ("menu", g => { Close(g); menuCommander.ShowMainMenu(); }),
			("restart", g => { Close(g); menuCommander.RestartGame(); }));
		Popup<CreditShopPopup>("coins-", ("stack", c => c.StackCrystalsBuyPressed()), ("sack", c => c.SackCrystalsBuyPressed()), ("box", c => c.BoxCrystalsBuyPressed()));
		// OnTop only checks the shop popup itself. This adds a check that the coins tab is not
		// faded out, so its buy buttons ignore taps while another tab is chosen.
		Action<ShopMenuPopup> CoinsTab(Action<ShopMenuPopup> buy) => c => { if (Tappable(c.crystalsPanel.transform)) buy(c); else Console.WriteLine("(not shown)"); };
		Popup<ShopMenuPopup>("shop-", ("stack", CoinsTab(c => c.StackCrystalsBuyPressed())), ("sack", CoinsTab(c => c.SackCrystalsBuyPressed())), ("box", CoinsTab(c => c.BoxCrystalsBuyPressed())));
		// The button names are positions, not handler numbers: "character-0" calls
		// OnClickCharacter4, and "character-2" calls OnClickCharacter1. "buy" works only while the
		// buy button shows.
		Popup<CharacterScrollController>("character-", ("0", c => c.OnClickCharacter4()), ("1", c => c.OnClickCharacter2()), ("2", c => c.OnClickCharacter1()),
			("3", c => c.OnClickCharacter3()), ("4", c => c.OnClickCharacter5()), ("buy", c => { if (c.buyButton.activeSelf) c.OnButtonPressed(); }), ("drag", c => c.BegainDrag()), ("release", c => c.EndDrag()));
		Popup<ItemsPanelController>("item-", ("super", c => c.OnBuySuperMode()), ("invisible", c => c.OnBuyInvisibleMode()),
			("double", c => c.OnBuyDoubleCreditMode()), ("magnet", c => c.OnBuyMagnetMode()));
		// Each upgrade works only while its button shows.
		Popup<UpgradeController>("upgrade-", ("super", c => { if (c.superModeButton.activeSelf) c.OnUpgradeSuperModeDuration(); }),
			("invisible", c => { if (c.invisibleModeButton.activeSelf) c.OnUpgradeInvisibleDuration(); }),
			("double", c => { if (c.doubleCreditButton.activeSelf) c.OnUpgradeDoubleCreditDuration(); }),
			("magnet", c => { if (c.magnetButton.activeSelf) c.OnUpgradeMagnetDuration(); }));
		// The music and sound buttons flip the slider by 1 - value, so 1 becomes 0 and 0.3 becomes
		// 0.7. The slider is then passed to the MenuCommander.
		Popup<SettingMenu>("settings-", ("reset-records", s => Commander(s).ResetRecordForTest()),
			("music", s => { s.musicSlider.value = 1 - s.musicSlider.value; Commander(s).SetMusicStatus(s.musicSlider); }),
			("sound", s => { s.SoundFXSlider.value = 1 - s.SoundFXSlider.value; Commander(s).SetSoundFXStatus(s.SoundFXSlider); }));
		// These use the Toggle components added to the shop's panels when the shop popup was
		// built.
		ToggleGroup<ShopMenuPopup>(("tab-characters", s => s.characterPanel.GetComponent<Toggle>(), (s, on) => s.CharacterButtonPressed(on)),
			("tab-items", s => s.itemsPanel.GetComponent<Toggle>(), (s, on) => s.ItemsButtonPressed(on)),
			("tab-upgrades", s => s.upgradePanel.GetComponent<Toggle>(), (s, on) => s.UpgradeButtonPressed(on)),
			("tab-coins", s => s.crystalsPanel.GetComponent<Toggle>(), (s, on) => s.CrystalsButtonPressed(on)));
		ToggleGroup<SettingMenu>(("control-tilt", s => s.tiltControlMode, (s, on) => Commander(s).SetControlMode(on)), ("control-touch", s => s.touchControlMode, null));
		ToggleGroup<SettingMenu>(("quality-low", s => s.graphicLow, (s, on) => Commander(s).SetQualityLevelLow(on)), ("quality-high", s => s.graphicHigh, null));
		// Each camera handler acts only on true, so the view turned off in the same press is
		// ignored.
		ToggleGroup<SettingMenu>(("camera-near", s => s.nearMode, (s, on) => { if (on) Commander(s).SetCameraViewStatusNear(on); }),
			("camera-middle", s => s.middleMode, (s, on) => { if (on) Commander(s).SetCameraViewStatusMiddle(on); }),
			("camera-far", s => s.farMode, (s, on) => { if (on) Commander(s).SetCameraViewStatusFar(on); }));
	}

	/// <summary>
	/// Expects a MenuCommander on the same object. The settings popup gets one when it is built.
	/// </summary>
	static MenuCommander Commander(Component c) { return c.GetComponent<MenuCommander>(); }
}
