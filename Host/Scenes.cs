// Host: the scenes' objects (what the Unity scene files held), built for EngineHost. No game rules here.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
	static partial class Scenes
	{
		static GameObject templates;   // inactive persistent holder of the objects the game clones
		static GameObject blockTemplate;

		public static void Register()
		{
			Fill.Sizes["TalbeniaHandler.hireSlots"] = 4;
			Fill.Sizes["TalbeniaHandler.sparkleParticleSystems"] = 4;
			Fill.Sizes["TalbeniaHandler.chargeReadyNotifiers"] = 4;
			Fill.Sizes["TalbeniaHandler.slotParticles"] = 4;
			Fill.Sizes["StoreView.chipcoinButtons"] = 6;
			Fill.Sizes["StoreView.netrinoButtons"] = 6;
			Fill.Sizes["StoreView.miscButtons"] = 6;
			Fill.Sizes["TeamSelectSetup.superchargeButtons"] = 4;
			Fill.Sizes["PickWeapons.friendFaces"] = 5;
			Fill.Sizes["CryptoblockRenderer.blocks"] = 9;
			foreach (string f in new[] { "gainChargeParticleSystems", "fullyChargedParticleSystems", "starBurstParticleSystems", "fireWorksParticleSystems" })
				Fill.Sizes["ParticleEffectManager." + f] = 4;
			EngineHost.RegisterScene("Preload", Preload);
			EngineHost.RegisterScene("Preload_Logic", PreloadLogic);
			EngineHost.RegisterScene("WorldMap", WorldMap);
			EngineHost.RegisterScene("Game", Game);
			EngineHost.RegisterScene("LoadGame", LoadGame);
			Prefabs();
		}

		static void Activate(params GameObject[] roots)
		{
			foreach (GameObject r in roots) Fill.Tree(r);
			if (templates != null) Fill.Tree(templates);
			foreach (GameObject r in roots) r.SetActive(true);
		}

		static Camera MainCamera(GameObject parent, Vector3 pos)
		{
			GameObject go = parent == null ? B.Root("Main Camera") : B.N(parent, "Main Camera");
			go.tag = "MainCamera";
			go.transform.position = pos;
			Camera cam = go.AddComponent<Camera>();
			return cam;
		}

		// An NGUI root: widgets are laid out in screen pixels around the root (scale 2/screen height) and seen by
		// an orthographic UI camera, the root standing apart from the 3D scene so UI rays do not hit the cube.
		static Camera UiSpace(GameObject root, Vector3 at, string cameraName)
		{
			root.transform.position = at;
			root.transform.localScale = Vector3.one * (2f / UnityEngine.Screen.height);
			GameObject go = B.N(root, cameraName, typeof(Camera), typeof(UICamera));
			go.transform.localPosition = new Vector3(0, 0, -1000);
			Camera cam = go.GetComponent<Camera>();
			cam.orthographic = true;
			cam.orthographicSize = 1;
			cam.clearFlags = CameraClearFlags.Depth;
			return cam;
		}

		// Holder of clone sources: inactive, kept across scenes.
		static GameObject Templates()
		{
			if (templates == null)
			{
				templates = new GameObject("[templates]");
				templates.SetActive(false);
				Object.DontDestroyOnLoad(templates);
			}
			return templates;
		}

		static GameObject Template(string name, params Type[] comps)
		{
			return B.N(Templates(), name, comps);
		}

		// ---------------------------------------------------------------- Preload
		static void Preload()
		{
			GameObject root = B.Root("PreloadScene");
			PreloadScene ps = root.AddComponent<PreloadScene>();
			GameObject shine = B.N(root, "Shine", typeof(MeshRenderer));
			shine.transform.localScale = Vector3.zero;
			MainCamera(root, new Vector3(0, 0, -10));
			GameObject ui = B.N(root, "UI Root", typeof(UIRoot));
			ui.GetComponent<UIRoot>().activeHeight = UnityEngine.Screen.height;
			UiSpace(ui, new Vector3(-1000, 0, 0), "Camera");
			GameObject bar = B.N(ui, "ProgressBar", typeof(UITexture), typeof(TweenAlpha));
			ps.progressBar = bar.GetComponent<UITexture>();
			ps.progressBar.type = UIBasicSprite.Type.Filled;
			ps.progressBarTweener = bar.GetComponent<TweenAlpha>();
			B.Label(ui, "LoadingText", "Loading...");
			UILabel tip = B.Label(ui, "Tip", "");
			B.N(ui, "Version", typeof(UILabel), typeof(VersionDisplay));
			GameObject ch = B.N(ui, "LoadingCharacter", typeof(UITexture), typeof(LoadScreenCharacter));
			ch.GetComponent<LoadScreenCharacter>().defaultAtomsObj = B.N(ui, "Atoms", typeof(UITexture));
			GameObject enter = B.N(ui, "EnterButton", typeof(UIButton), typeof(BoxCollider));
			B.LocLabel(enter, "Label", "HOME_ENTER_INTERNET");
			enter.SetActive(false);

			GameObject cube = B.N(root, "TitleCube", typeof(MeshRenderer), typeof(BoxCollider), typeof(Rigidbody), typeof(ParticleSystem));
			TitleScreenCube tc = cube.AddComponent<TitleScreenCube>();
			tc.shadow = B.N(root, "shadow", typeof(MeshRenderer)).transform;
			tc.shadow.localPosition = new Vector3(0, -1.5f, 0);
			tc.swipeArrow = B.N(root, "swipeArrow", typeof(UITexture));
			SixMaterials(B.N(cube, "CubeFX", typeof(MeshRenderer), typeof(BoxCollider), typeof(CubeFXRenderer)));

			GameObject pmRoot = B.Root("PreloadManager");
			PreloadManager pm = pmRoot.AddComponent<PreloadManager>();
			pm.enterButton = enter;
			pm.loadingText = ui.transform.Find("LoadingText").gameObject;
			pm.particleEffect = B.N(pmRoot, "ParticleEffect", typeof(ParticleSystem), typeof(Rigidbody));
			pm.shine = shine;
			GameObject lm = B.N(pmRoot, "LocalizationManager");
			lm.AddComponent<LocalizationManager>().tooltipLabel = tip;
			enter.GetComponent<UIButton>().onClick.Add(new EventDelegate(pm, "Done"));

			Activate(root, pmRoot);
		}

		// ---------------------------------------------------------------- LoadGame
		// The loader scene the game falls back to when started without the preloader: the preload objects.
		static void LoadGame()
		{
			Preload();
		}

		// ---------------------------------------------------------------- WorldMap
		static void WorldMap()
		{
			Camera cam = MainCamera(null, new Vector3(0, 0, -10));
			cam.gameObject.AddComponent<MapCamera>();
			// the rotate-cube and scroll-list sound tests (a test scene's in the original; J20)
			AudioSource scroll = cam.gameObject.AddComponent<AudioSource>();
			scroll.playOnAwake = false;
			scroll.clip = Clip("ccb_ui_ScrollList");
			cam.gameObject.AddComponent<AudioTestScrollList>();
			cam.gameObject.AddComponent<AudioTestRotateCube>();
			// the friend gate's wait runs with the map scene: it opens the gate on the map laid out for it (not
			// during preload or a level)
			GameObject timer = B.Root("UnlockTimer", typeof(UnlockTimer));
			Activate(cam.gameObject, timer);
		}

		// ---------------------------------------------------------------- Game
		static void Game()
		{
			GameObject rot = B.Root("Rotator");
			Camera cam = MainCamera(rot, new Vector3(0, 0, -8));
			cam.gameObject.AddComponent<iPadCamera>();
			// the debug console hangs under the game camera (slides in at y 0, out at y 5.1)
			GameObject con = B.N(cam.gameObject, "Console");
			con.transform.localPosition = new Vector3(0, 5.1f, 0.5f);
			global::Console console = con.AddComponent<global::Console>();
			console.textLines = new TextMesh[12];
			for (int i = 0; i < console.textLines.Length; i++)
				console.textLines[i] = B.N(con, "Line " + i, typeof(MeshRenderer), typeof(TextMesh)).GetComponent<TextMesh>();
			rot.AddComponent<Rotator>();
			rot.AddComponent<CubeShake>();

			GameObject portalPoint = B.Root("Portal Point");
			portalPoint.transform.position = new Vector3(0, 4, 0);

			GameObject bg = B.Root("Background", typeof(MeshRenderer));
			bg.transform.position = new Vector3(0, 0, 20);
			bg.AddComponent<LevelBackground>();

			Activate(rot, portalPoint, bg);
		}

		// ---------------------------------------------------------------- prefabs
		static GameObject Asset(string name, params Type[] comps)
		{
			return B.N((Transform)null, name, comps);
		}

		// Prefabs the game loads by path and clones; built on first Resources.Load (as assets, not in a scene).
		static void Prefabs()
		{
			EngineHost.RegisterPrefab("Effects/BugMinigame", () =>
			{
				GameObject go = Asset("BugMinigame", typeof(UITexture), typeof(UITextureAnimator), typeof(BoxCollider), typeof(UIButton), typeof(BugMinigame));
				Fill.Tree(go);
				return go;
			});
			EngineHost.RegisterPrefab("Effects/ChargeBolt2D", () => Asset("ChargeBolt2D", typeof(MeshRenderer)));
			EngineHost.RegisterPrefab("AbilityIcon", () => Asset("AbilityIcon", typeof(MeshRenderer)));
			EngineHost.RegisterPrefab("PortalActivationRing", () => Asset("PortalActivationRing", typeof(MeshRenderer)));
			EngineHost.RegisterPrefab("DarkBackground", () => Asset("DarkBackground", typeof(MeshRenderer)));
			EngineHost.RegisterPrefab("TutorialSpotlight", () => Asset("TutorialSpotlight", typeof(MeshRenderer), typeof(TutorialSpotlight)));
			// particle effects the characters' portals spawn (their ParticleSystems get the character's colour)
			foreach (string fx in new[] { "Effects/Slash", "Effects/SlashLoop", "Effects/DarkCircle" })
			{
				string n = fx;
				EngineHost.RegisterPrefab(n, () =>
				{
					GameObject go = Asset(n.Substring(n.IndexOf('/') + 1));
					B.N(go, "Particles", typeof(ParticleSystem));
					return go;
				});
			}
			// the power-suit and pro-weapon overlays drawn over a portrait, per render state and class
			foreach (string state in new[] { "idle", "charged", "deployed", "zapped", "locked" })
				foreach (string cls in new[] { "alp", "prim", "clock" })
				{
					string suit = "Powersuits/Powersuit_" + state + "_" + cls, weapon = "Powersuits/weapons/PW_" + state + "_" + cls;
					EngineHost.RegisterPrefab(suit, () => Asset(suit.Substring(suit.LastIndexOf('/') + 1), typeof(UITexture)));
					EngineHost.RegisterPrefab(weapon, () => Asset(weapon.Substring(weapon.LastIndexOf('/') + 1), typeof(UITexture)));
				}
			foreach (string hint in new[] { "TutorialArrow", "Tutorial_1_2_tapping", "Tutorial_2_arrow", "Tutorial_10_crypto" })
			{
				string n = hint;
				EngineHost.RegisterPrefab("Tutorial/" + n, () =>
				{
					GameObject go = Asset(n, typeof(UITexture));
					B.N(go, "Animation", typeof(UITexture), typeof(UITextureAnimator));
					Fill.Tree(go);
					return go;
				});
			}
			EngineHost.RegisterPrefab("Tutorial/TapThatArrow", () =>
			{
				GameObject go = Asset("TapThatArrow", typeof(MeshRenderer));
				B.N(go, "Left", typeof(MeshRenderer));
				B.N(go, "Right", typeof(MeshRenderer));
				return go;
			});
		}
	}
}
