/*
 * Checks the game's visual components frame by frame: tunnel swing, scrolling rings, hold-note
 * strips, hit marks, cameras, placement by screen aspect, effects, the navigation bar, snapping
 * lists, spectrum bars and mesh tools. Most tests build only the components they need with
 * Kit.Make, then step time with EngineHost.Frame, Kit.Run or RunUntilTime. PlayScene sets up a
 * small playing game with pooled prefabs under an inactive holder. Note builds the definitions
 * whose width, lane division and single waypoint the geometry checks trace.
 */
using System.Linq;
using System.Reflection;
using BellaRio;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class VisualTests
{
	/// <summary>
	/// xUnit creates a new instance for each test, so every test starts from a reset host.
	/// </summary>
	public VisualTests() => EngineHost.Reset();

	/// <summary>
	/// Prefabs are kept under an inactive object so they take no part in the scene while still
	/// available to copy.
	/// </summary>
	static Transform PrefabHolder()
	{
		Transform holder = new GameObject("prefabs").transform;
		holder.gameObject.SetActive(false);
		return holder;
	}

	// A first (tutorial) game as the game scene holds it: main camera, manager, note controller and
	// pools; one note of the trial already hit, so no hint pause stops the play.
	static NoteController PlayScene()
	{
		Kit.Boot();
		Transform prefabs = PrefabHolder();
		// Tagged MainCamera so the scene finds it as the main camera.
		Kit.Make<GlobalCamera>(c => c.tag = "MainCamera");
		// Empty materials so greatnessMaterial has entries to index by greatness value.
		Kit.Make<GameSceneManager>(g => g.greatnessMaterial.AddRange(Enumerable.Range(0, 4).Select(i => new Material((Shader)null))));
		NoteController notes = Kit.Make<NoteController>();
		Kit.Make<GameSceneObjectPools>(p => {
			p.tapNotePrefab = Kit.Make<TapNote>(null, prefabs).gameObject;
			p.holdNotePrefab = Kit.Make<HoldNote>(h => { h.transparentEffect.zs = new float[2]; h.transparentEffect.positions = new float[2]; }, prefabs).gameObject;
			// A strip of two vertex pairs (head z = 0, tail z = 0.14) across its width.
			p.fragmentPrefab = Kit.Make<HoldNoteMeshAdjustment>(f => {
				// Vertices 0 and 2 form the head edge, 1 and 3 the tail edge, at x = ±1.
				f.gameObject.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new Vector3[] { new(1, 0, 0), new(1, 0, 0.14f), new(-1, 0, 0), new(-1, 0, 0.14f) } };
				f.theMeshRenderer = f.gameObject.AddComponent<MeshRenderer>();
			}, prefabs).gameObject;
			p.greatnessPrefab = Kit.Make<Greatness>(g => g.GreatnessText.AddComponent<MeshRenderer>(), prefabs).gameObject;
		});
		// Two frames let the components start before the tests spawn notes.
		EngineHost.RunFrames(2);
		GameManager.I.GetComponent<TutorialProgressManager>().countOfHitInTrial = 1;
		return notes;
	}

	/// <summary>
	/// Each note is 0.3 wide, on division 2, with one waypoint 0.5 s after its head at position
	/// 0.5; the effect is a default SwingEffect unless one is given.
	/// </summary>
	static NoteDefinition Note(string type, float time, SwingEffect effect = null) => new NoteDefinition {
		type = type, time = time, width = 0.3f, division = 2, effect = effect ?? new SwingEffect(),
		waypoints = new[] { new HoldNoteWayPoint { dt = 0.5f, pos = 0.5f } } };

	/// <summary>
	/// Fails unless RunUntil reaches game time t within its limit.
	/// </summary>
	static void RunUntilTime(float t) => Assert.True(EngineHost.RunUntil(() => GameSceneConstants.TimeNow >= t));

	[Fact]
	public void Tunnel_SwingsWithANoteEffectAndSettles()
	{
		NoteController notes = PlayScene();
		Transform tunnel = Kit.Make<TunnelController>().theTunnel;
		// The swing starts at the note time 0.5: up by 0.7, held to 0.9, down by 1.1.
		notes.spawnNote(Note("Tap", 0.5f, new SwingEffect { magnitude = 0.5f, durationUp = 0.2f, durationStall = 0.2f, durationDown = 0.2f }));
		RunUntilTime(0.6f);
		// At 0.6 it is halfway up, about 8.75 degrees.
		Assert.InRange(tunnel.localEulerAngles.z, 8f, 9.5f);
		RunUntilTime(0.8f);
		// Fully up, magnitude 0.5 gives 17.5 degrees of roll, 35 degrees per unit, and a 0.5
		// position offset.
		Assert.Equal(17.5f, tunnel.localEulerAngles.z, 3);
		Assert.Equal(0.5f, GameSceneConstants.TunnelAddedPosNow, 4);
		// At 1.2 the down phase has ended and both are exactly back at rest.
		RunUntilTime(1.2f);
		Assert.Equal(Quaternion.identity, tunnel.localRotation);
		Assert.Equal(0f, GameSceneConstants.TunnelAddedPosNow);
	}

	[Fact]
	public void Tunnel_RestartClearsASwing()
	{
		NoteController notes = PlayScene();
		Transform tunnel = Kit.Make<TunnelController>().theTunnel;
		// Magnitude −1, fully up after 0.1 s and held for 5 s, so at 0.5 it sits at −1.
		notes.spawnNote(Note("Tap", 0.2f, new SwingEffect { magnitude = -1, durationUp = 0.1f, durationStall = 5, durationDown = 1 }));
		RunUntilTime(0.5f);
		Assert.Equal(-1f, GameSceneConstants.TunnelAddedPosNow);
		// A restart mid-swing must clear rotation and offset within one frame.
		GameSceneManager.I.RestartClicked();
		EngineHost.Frame(1 / 60f);
		Assert.Equal(Quaternion.identity, tunnel.localRotation);
		Assert.Equal(0f, GameSceneConstants.TunnelAddedPosNow);
	}

	[Fact]
	public void Rings_ScrollBackAtSongSpeedAndWrap()
	{
		PlayScene();
		GameSceneConstants.DistanceBetweenRings = 10; // left from an earlier song
		Transform prefabs = PrefabHolder();
		Material tunnelMaterial = new Material((Shader)null);
		RingsMoveController rings = Kit.Make<RingsMoveController>(r => {
			r.ringPrefab = new GameObject("ring");
			r.ringPrefab.transform.SetParent(prefabs);
			r.tunnelOuter.AddComponent<MeshRenderer>().sharedMaterial = tunnelMaterial;
		});
		Kit.Run(1.5f);
		// 120 bpm at speed 3: rings 6 apart, moving back 3 per second, so the pattern repeats every 2 s.
		Transform container = rings.ringContainer.transform;
		// Ten rings, the last at z = 9 × 6 = 60.
		Assert.Equal(10, container.childCount);
		Assert.Equal(60f, container.GetChild(9).localPosition.z, 4);
		Assert.Equal(-(GameSceneConstants.TimeNow % 2) * 3, rings.transform.localPosition.z, 3);
		// The tunnel texture scrolls 3/35 per second, so after about 1.5 s its offset is near 1.5
		// × 3/35.
		Assert.InRange(tunnelMaterial.GetTextureOffset("_MainTex").y, 1.49f * 3 / 35, 1.52f * 3 / 35);
		Kit.Run(1);
		// At about 2.5 s, 0.5 s after a wrap, the offset is about −1.5.
		Assert.InRange(rings.transform.localPosition.z, -2f, 0f);
	}

	[Fact]
	public void HoldNote_StripBendsOntoTheTunnelAndShrinksAsItPasses()
	{
		NoteController notes = PlayScene();
		notes.spawnNote(Note("Hold", 0.5f));
		// A note with one waypoint uses exactly one pooled hold note and one strip.
		HoldNote hold = GameSceneObjectPools.holdNotePool.Single(h => h.gameObject.activeSelf);
		HoldNoteMeshAdjustment strip = hold.chain.bodies.Single();
		Assert.Equal(1.5f, strip.transform.localScale.z, 4); // 0.5 s at speed 3
		// The strip renders with the chain's normal material, and the transparent copy with its
		// own.
		Assert.Same(hold.chain.normal, strip.theMeshRenderer.material);
		Assert.Same(hold.transparentEffect.noteNoteTransparent, hold.transparentEffect.bodies.Single().theMeshRenderer.material);
		RunUntilTime(0.75f);
		GameSceneManager.I.PauseClicked(); // the note stops, so the strip settles
		EngineHost.Frame(1 / 60f);
		// At 0.75 s, a quarter second into a half-second note, progress is about half.
		Assert.InRange(strip.progress, 0.45f, 0.7f);
		Vector3[] v = strip.GetComponent<MeshFilter>().mesh.vertices;
		// Every vertex is bent onto radius 1.14 in x–y, and the head edge's z equals progress, so
		// the passed part is cut away.
		Assert.All(v, p => Assert.Equal(1.14f, new Vector3(p.x, p.y, 0).magnitude, 4));
		Assert.Equal(strip.progress, v[0].z);
		// Lane 0 to 0.5 at 35 degrees a unit, 0.3 wide: the tail's + edge sits at 22.75 degrees.
		Assert.Equal(1.14f * Mathf.Sin(22.75f * Mathf.Deg2Rad), v[1].x, 4);
		// Resumed; by 1.3 s the note is missed and its strip goes back to the pool inactive.
		GameSceneManager.I.PauseClicked();
		RunUntilTime(1.3f); // missed and recycled
		Assert.Empty(hold.chain.bodies);
		Assert.False(strip.gameObject.activeSelf);
	}

	[Fact]
	public void Greatness_ShowsTheHitOnTheLaneAndHidesAfterHalfASecond()
	{
		PlayScene().spawnNote(Note("Tap", 0.5f));
		RunUntilTime(0.49f);
		// Screen point of the hit band; touching at 0.49 s, just before the 0.5 s note, must rate
		// Perfect.
		Vector2 band = EngineHost.WorldToScreen(0, -1.2f);
		EngineHost.Touch(0, TouchPhase.Began, band.x, band.y);
		EngineHost.Frame(1 / 60f);
		Greatness mark = GameSceneObjectPools.greatnessPool.Single(g => g.gameObject.activeSelf);
		Assert.Same(GameSceneManager.I.greatnessMaterial[(int)BellaRio.Greatness.Perfect], mark.GreatnessText.GetComponent<Renderer>().material);
		Assert.Equal(new[] { true, false, false, false, false }, new[] { mark.TapPerfect, mark.TapGreat, mark.TapGood, mark.HoldPerfect, mark.FlickPerfect }.Select(g => g.activeSelf));
		// The mark sits on the note's lane at radius 1.14, straight below the centre.
		Assert.Equal(new Vector3(0, -1.14f, 0), mark.transform.position);
		// Still shown at 0.45 s and hidden by 0.55 s, so it lasts half a second.
		Kit.Run(0.45f);
		Assert.True(mark.gameObject.activeSelf);
		Kit.Run(0.1f);
		Assert.False(mark.gameObject.activeSelf);
	}

	[Fact]
	public void ChannelLine_ShowsOnTheFirstContact()
	{
		ChannelLineController line = Kit.Make<ChannelLineController>(c => c.gameObject.AddComponent<MeshRenderer>().enabled = false);
		EngineHost.Frame(1 / 60f);
		Assert.False(line.GetComponent<MeshRenderer>().enabled);
		// OnTriggerEnter is private, so it is called by reflection; passing null arguments needs a
		// parameterless declaration.
		typeof(ChannelLineController).GetMethod("OnTriggerEnter", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(line, null);
		Assert.True(line.GetComponent<MeshRenderer>().enabled);
	}

	[Fact]
	public void NoteLineCamera_DrawsOnlyTheNoteLineOverTheMainView()
	{
		Camera main = Kit.Make<GlobalCamera>(c => { c.tag = "MainCamera"; c.transform.position = new Vector3(0, 1, -5); }).GetComponent<Camera>();
		Camera lines = Kit.Make<NoteLineCamera>(n => n.gameObject.AddComponent<Camera>()).GetComponent<Camera>();
		EngineHost.Frame(1 / 60f);
		// The camera follows the main camera, draws only the NoteLine layer and clears depth only,
		// so it draws over the main camera's skybox view.
		Assert.Equal(main.transform.position, lines.transform.position);
		Assert.Equal(1 << LayerMask.NameToLayer("NoteLine"), lines.cullingMask);
		Assert.Equal(CameraClearFlags.Depth, lines.clearFlags);
		Assert.Equal(CameraClearFlags.Skybox, main.clearFlags);
	}

	/// <summary>
	/// 1080×1920 is 16:9, giving place 0; 1536×2048 is 4:3, giving 4; 1200×1920 is 16:10, giving 2.
	/// Each place's x is its index.
	/// </summary>
	[Theory]
	[InlineData(1080, 1920, 0)]
	[InlineData(1536, 2048, 4)]
	[InlineData(1200, 1920, 2)]
	public void ThreeDObj_TakesThePlaceSetForTheScreenAspect(int width, int height, int place)
	{
		EngineHost.SetScreen(width, height);
		Kit.Make<GlobalCamera>();
		ThreeDObjAdj obj = Kit.Make<ThreeDObjAdj>(a => {
			a.a16to9Pos = new(0, 0, 1); a.a5to3Pos = new(1, 0, 1); a.a16to10Pos = new(2, 0, 1); a.a3to2Pos = new(3, 0, 1); a.a4to3Pos = new(4, 0, 1);
		});
		EngineHost.Frame(1 / 60f);
		Assert.Equal(new Vector3(place, 0, 1), obj.transform.localPosition);
	}

	[Fact]
	public void PassiveSkillEffect_PopsInAndOutThenIsDestroyed()
	{
		PassiveSkillEffect effect = Kit.Make<PassiveSkillEffect>(p => {
			p.triangle.gameObject.AddComponent<RawImage>();
			p.gameObject.AddComponent<destorypassiveeffect>();
		});
		EngineHost.Frame(1 / 60f);
		// Before playing: icon at scale 0, triangle at half alpha.
		Assert.Equal(Vector3.zero, effect.icon.localScale);
		Assert.Equal(0.5f, effect.triangle.GetComponent<RawImage>().color.a);
		effect.PlayAnimation();
		// Pops in by 0.5 s, out by 1.3 s, and is destroyed between 2.9 and 3.1 s.
		Kit.Run(0.5f);
		Assert.Equal(Vector3.one, effect.icon.localScale);
		Assert.Equal(Vector3.one, effect.triangle.localScale);
		Kit.Run(0.8f);
		Assert.Equal(Vector3.zero, effect.icon.localScale);
		Assert.Equal(Vector3.zero, effect.triangle.localScale);
		Kit.Run(1.6f);
		// Unity's overloaded equality reports a destroyed object as null, which these two checks
		// rely on.
		Assert.True(effect != null);
		Kit.Run(0.2f);
		Assert.True(effect == null);
	}

	[Fact]
	public void FadeAlpha_TintsItsOwnMaterialRed()
	{
		FadeAlpha fade = Kit.Make<FadeAlpha>(f => f.gameObject.AddComponent<MeshRenderer>());
		EngineHost.Frame(1 / 60f);
		Assert.Equal(new Color(1, 0, 0), fade.GetComponent<Renderer>().material.color);
		Assert.Same(fade.GetComponent<Renderer>(), fade.rend);
	}

	[Fact]
	public void Fadeinout_ButtonFadesTheImageOutOverASecond()
	{
		Fadeinout fade = Kit.Make<Fadeinout>();
		// Alpha starts at 1 and falls to about 0.5 at 0.5 s and near 0 by 1.1 s.
		fade.OnButtonClick();
		Assert.Equal(1f, fade.img.color.a);
		Kit.Run(0.5f);
		Assert.InRange(fade.img.color.a, 0.45f, 0.55f);
		Kit.Run(0.6f);
		Assert.InRange(fade.img.color.a, 0f, 0.02f);
	}

	[Fact]
	public void TypeWriter_TypesTheTextCharByCharAndReplaysTheFirstText()
	{
		UITextTypeWriter writer = Kit.Make<UITextTypeWriter>(w => w.gameObject.AddComponent<Text>().text = "Hey");
		Text text = writer.GetComponent<Text>();
		EngineHost.Frame(1 / 60f);
		// Play shows the first character at once, then one more each 0.06 s frame.
		writer.Play();
		Assert.Equal("H", text.text);
		EngineHost.Frame(0.06f);
		Assert.Equal("He", text.text);
		EngineHost.Frame(0.06f);
		Assert.Equal("Hey", text.text);
		// A replay after the text changed types the text it started with, "Hey".
		text.text = "Other";
		writer.Play();
		EngineHost.RunFrames(3, 0.06f);
		Assert.Equal("Hey", text.text);
	}

	[Fact]
	public void Navigation_ColoursTheButtonOfTheShownPanel()
	{
		// A selected object is set first so the test can see setPanel clear it.
		new GameObject("events").AddComponent<EventSystem>().SetSelectedGameObject(new GameObject("tapped"));
		SongSelectionSceneNavigationUIController nav = Kit.Make<SongSelectionSceneNavigationUIController>(n => {
			foreach (Button b in new[] { n.characterButton, n.shopButton, n.songButton })
				foreach (string part in new[] { "cur", "icon", "label" }) {
					GameObject g = new GameObject(part);
					g.transform.SetParent(b.transform);
					if (part == "label") g.AddComponent<Text>(); else g.AddComponent<Image>();
				}
		});
		Color green = new Color(64f / 255, 226f / 255, 160f / 255);
		void Shows(Button b, bool selected)
		{
			Assert.Equal(selected, b.transform.Find("cur").gameObject.activeSelf);
			Assert.Equal(selected ? green : Color.white, b.GetComponentInChildren<Text>().color);
			Assert.Equal(selected ? green : Color.white, b.transform.Find("icon").GetComponent<Image>().color);
		}
		// The shown panel's button gets its cur marker and green label and icon; the others turn
		// white.
		nav.setPanel(SongSelectionSceneManager.PANEL_SHOP);
		Assert.Null(EventSystem.current.currentSelectedGameObject);
		Shows(nav.shopButton, true);
		Shows(nav.songButton, false);
		nav.setPanel(SongSelectionSceneManager.PANEL_SONG);
		Shows(nav.songButton, true);
		Shows(nav.shopButton, false);
		Shows(nav.characterButton, false);
		// An unknown panel number leaves the current highlight as it was.
		nav.setPanel(99);
		Shows(nav.songButton, true);
	}

	// A list of five 80-high rows, as the song and character lists hold it.
	static SnapController SnapList(out RectTransform content)
	{
		RectTransform rows = null;
		SnapController snap = Kit.Make<SnapController>(s => {
			rows = (RectTransform)new GameObject("content").AddComponent<VerticalLayoutGroup>().transform;
			rows.SetParent(s.transform);
			for (int i = 0; i < 5; i++) {
				Transform row = new GameObject("row" + i).transform;
				row.SetParent(rows);
				((RectTransform)row).sizeDelta = new Vector2(100, 80);
			}
			s.GetComponent<ScrollRect>().content = rows;
		});
		content = rows;
		// The content height is computed from the rows: 5 × 80 = 400.
		snap.refreshContentHeight();
		EngineHost.Frame(1 / 60f);
		return snap;
	}

	static void Drag(SnapController snap, float dy)
	{
		// Begin, the scroll rect's own drag, the snap's drag, then end, which starts the snap.
		PointerEventData e = new PointerEventData(null) { delta = new Vector2(0, dy) };
		snap.OnBeginDrag(e);
		snap.GetComponent<ScrollRect>().OnDrag(e);
		snap.OnDrag(e);
		snap.OnEndDrag(e);
	}

	[Fact]
	public void Snap_DragEndsOnTheNearestRowAndReportsIt()
	{
		SnapController snap = SnapList(out RectTransform content);
		int selected = -1;
		snap.OnItemSelected += i => selected = i;
		Assert.Equal(400f, content.sizeDelta.y);
		// 170 is nearest the row boundary at 160 (2 × 80), so row 2 is reported when the snap
		// finishes, between 0.3 and 0.5 s later.
		Drag(snap, 170);
		Kit.Run(0.3f);
		Assert.Equal(-1, selected);
		Kit.Run(0.2f);
		Assert.Equal(2, selected);
		Assert.Equal(160f, content.anchoredPosition.y, 3);
	}

	[Fact]
	public void Snap_EdgesAndADragDuringTheSnap()
	{
		SnapController snap = SnapList(out RectTransform content);
		int selected = -1;
		snap.OnItemSelected += i => selected = i;
		// Any offset past the end gives the last index, 4.
		Assert.Equal(4, snap.findClosestItemIndex(1000));
		Drag(snap, -50); // pulled above the top
		Kit.Run(0.5f);
		Assert.Equal(0, selected);
		// Starts a snap toward row 3, at y 240.
		snap.snapToItems(3);
		Kit.Run(0.2f);
		snap.OnBeginDrag(new PointerEventData(null)); // the finger stops the snap
		snap.snapToItems(5); // past the end: ignored
		Kit.Run(0.5f);
		Assert.Equal(0, selected);
		// The content stays wherever the interrupted snap left it, between rows 0 and 3, and no
		// new row is reported.
		Assert.InRange(content.anchoredPosition.y, 1f, 239f);
	}

	[Fact]
	public void CubeWave_BarsRiseAndStayWithinTheCap()
	{
		CubeWaveController wave = Kit.Make<CubeWaveController>(w => {
			// Bars start at height 0.1 with a cap of 2.
			w.maxScale = 2;
			for (int i = 0; i < 8; i++) {
				Transform bar = new GameObject("bar").transform;
				bar.SetParent(w.transform);
				bar.localScale = new Vector3(1, 0.1f, 1);
			}
		});
		for (int frame = 0; frame < 60; frame++) {
			EngineHost.Frame(1 / 60f);
			foreach (Transform bar in wave.transform) Assert.InRange(bar.localScale.y, 0.1f, 2f);
		}
		// After one second every bar has risen to at least 0.99.
		foreach (Transform bar in wave.transform) Assert.InRange(bar.localScale.y, 0.99f, 2f);
		// From the spectrum: the stand-in's is silent, so the bars fall flat (not NaN).
		wave.getFromSpectrum = true;
		for (int frame = 0; frame < 60; frame++) EngineHost.Frame(1 / 60f);
		foreach (Transform bar in wave.transform) Assert.InRange(bar.localScale.y, 0f, 0.01f);
	}

	[Fact]
	public void Soundwave_RingOfBarsFollowsTheSpectrum()
	{
		GameObject bar = new GameObject("bar") { tag = "cubes" };
		bar.transform.SetParent(PrefabHolder());
		bar.transform.localScale = Vector3.one;
		Soundwave wave = Kit.Make<Soundwave>(w => { w.prefab = bar; w.radius = 2; });
		EngineHost.Frame(1 / 60f);
		// Twenty bars around radius 2; bar 5 is a quarter turn round, at (0, 2), turned 90 degrees
		// about x.
		Assert.Equal(20, wave.cubes.Length);
		Transform quarter = wave.cubes[5].transform;
		Assert.Equal(0f, quarter.localPosition.x, 4);
		Assert.Equal(2f, quarter.localPosition.y, 4);
		Assert.Equal(Quaternion.Euler(90, 0, 0), quarter.localRotation);
		// The component applies a set position and scale to itself.
		Assert.Equal(new Vector3(0, -3.08f, 3.97f), wave.transform.localPosition);
		Assert.Equal(new Vector3(2, 0.47f, 1), wave.transform.localScale);
		// The stand-in's spectrum is silent: every bar drops flat at once.
		Assert.All(wave.cubes, c => Assert.Equal(0f, c.transform.localScale.y));
	}

	[Fact]
	public void MeshTools_BuildAMeshThenEditItsVerticesByHandles()
	{
		tryBuildMesh builder = Kit.Make<tryBuildMesh>(b => b.transform.position = new Vector3(1, 0, 0));
		EngineHost.Frame(1 / 60f);
		Mesh mesh = builder.GetComponent<MeshFilter>().mesh;
		// Two triangles over four vertices, sharing vertices 1 and 2.
		Assert.Equal(new[] { 0, 1, 2, 3, 1, 2 }, mesh.triangles);
		Assert.Equal(new Vector3(1, 1, 1), mesh.vertices[3]);
		Assert.Equal(Vector3.back, mesh.normals[3]);
		// Adding VertHandler makes one "handle" per vertex, at the vertex plus the object's
		// position: (1,1,1) + (1,0,0).
		VertHandler handler = builder.gameObject.AddComponent<VertHandler>();
		GameObject[] handles = GameObject.FindGameObjectsWithTag("handle");
		Assert.Equal(4, handles.Length);
		Assert.Equal(new Vector3(2, 1, 1), handles[3].transform.position);
		// Moving a handle moves its vertex on the next frame, and the normals are recomputed.
		handles[3].transform.localPosition = new Vector3(1, 1, -1);
		EngineHost.Frame(1 / 60f);
		Assert.Equal(new Vector3(1, 1, -1), mesh.vertices[3]);
		Assert.Equal(new Vector3(0, 1, 0), mesh.normals[3]);
		// Disabling the handler removes its handles.
		handler.enabled = false;
		Assert.Equal(0, builder.transform.childCount);
	}
}
