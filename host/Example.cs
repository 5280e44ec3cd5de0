// The example run (`-- example`): calls once each part made for other code to call that no scene
// uses, and says what came back.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Syletix.Controllers;
using Syletix.Text;
using Syletix.Utils;
using Syletix.Utils.Serializable;
using UnityEngine;

namespace Host
{
	public static class Example
	{
		static StringBuilder sb;

		static void Say(string format, params object[] args)
		{
			sb.AppendLine(string.Format(CultureInfo.InvariantCulture, format, args));
		}

		public static string Run()
		{
			sb = new StringBuilder();
			EngineHost.Reset();
			EngineHost.SetScreen(1280, 720);
			GameObject cam_go = new GameObject("Main Camera");
			cam_go.tag = "MainCamera";
			cam_go.transform.position = new Vector3(0f, 0f, -10f);
			cam_go.AddComponent<Camera>().orthographicSize = 3.84f;
			EngineHost.Step();

			// TextAreaMesh: wraps words to the field width, shows the lines that fit, scrolls, fits its collider.
			GameObject text_go = new GameObject("text_area");
			text_go.AddComponent<MeshRenderer>();
			TextMesh tm = text_go.AddComponent<TextMesh>();
			tm.font = new Font();
			text_go.AddComponent<PolygonCollider2D>();
			TextAreaMesh area = text_go.AddComponent<TextAreaMesh>();
			Say("TextAreaMesh placeholder: \"{0}\" field {1:0.00} x {2:0.00}", tm.text, area.fieldWidth, area.fieldHeight);
			tm.anchor = TextAnchor.UpperLeft;
			area.fieldWidth = 2f;
			area.fieldHeight = 0.5f;
			area.text = "A hero runs through waves of enemies with sword and hammer, opens prize boxes and gathers gems for the next level.";
			area.updateTextArea();
			Say("TextAreaMesh wrapped to {0} lines shown of {1} (max scroll {2}): \"{3}\"", area.numLines, area.numLines + area.maxScrollLine, area.maxScrollLine, tm.text.Replace("\n", "|"));
			area.scrollLine = 2;
			area.setScrollLine();
			Vector2[] pts = text_go.GetComponent<PolygonCollider2D>().points;
			Say("TextAreaMesh scrolled to line {0}: \"{1}\"; collider ({2:0.00},{3:0.00})..({4:0.00},{5:0.00})", area.scrollLine, tm.text.Replace("\n", "|"), pts[0].x, pts[0].y, pts[2].x, pts[2].y);

			// TimePause: pauses by id, remembers the game time scale.
			TimePause.setPauseON("example");
			Say("TimePause on: timeScale {0}, any pause {1}, sound paused {2}", Time.timeScale, TimePause.isAnyPauseActive, TimePause.isSoundPaused);
			TimePause.gameTimeScale = 0.5f;
			TimePause.setPauseOFF("example");
			Say("TimePause off after gameTimeScale 0.5: timeScale {0}, any pause {1}", Time.timeScale, TimePause.isAnyPauseActive);
			TimePause.gameTimeScale = 1f;

			// tk2dUITime: UI time keeps running while paused (capped at 1/15 s a frame).
			tk2dUITime.Init();
			TimePause.setPauseON("ui");
			EngineHost.RunFrames(3);
			tk2dUITime.Update();
			float paused_dt = tk2dUITime.deltaTime;
			TimePause.setPauseOFF("ui");
			EngineHost.Step();
			tk2dUITime.Update();
			Say("tk2dUITime deltaTime paused {0:0.0000}, running {1:0.0000}", paused_dt, tk2dUITime.deltaTime);

			// tk2dUISpriteAnimator: animates on UI time.
			tk2dUISpriteAnimator ui_anim = new GameObject("ui_anim").AddComponent<tk2dUISpriteAnimator>();
			EngineHost.RunFrames(10);
			Say("tk2dUISpriteAnimator clip time after 10 frames {0:0.000}", ui_anim.clipTime);

			// tk2dUITouch: a touch as the UI sees it.
			Say("tk2dUITouch mouse: {0}", new tk2dUITouch(TouchPhase.Began, tk2dUITouch.MOUSE_POINTER_FINGER_ID, new Vector2(10f, 20f), Vector2.zero, 0.02f));
			Say("tk2dUITouch from touch: {0}", new tk2dUITouch(EngineHost.MakeTouch(1, new Vector2(5f, 6f), TouchPhase.Moved, new Vector2(1f, 0f))));

			// Dict: a serializable dictionary (parallel lists, lookups rebuilt by init).
			Dict<string, int> dict = new Dict<string, int>();
			dict.Add("gems", 5);
			dict.Add("level", 3);
			dict["gems"] = 7;
			dict.init();
			Say("Dict keys {0}, values {1}, gems {2}, has level {3}, has armor {4}", string.Join(",", dict.keys), string.Join(",", dict.values), dict["gems"], dict.ContainsKey("level"), dict.ContainsKey("armor"));

			// CustomLog: its example shows the first message in a new object; then EditorParticles logs
			// through a handler added here.
			CustomLog.example();
			GameObject shown = GameObject.Find("[EXAMPLE!] CustomLog");
			Say("CustomLog.example made \"{0}\" showing \"{1}\"", shown != null ? shown.name : "nothing", shown != null ? shown.GetComponent<TextMesh>().text : string.Empty);
			List<string> lines = new List<string>();
			CustomLog.Log handler = delegate(string message, string stack, LogType type) { lines.Add(message); };
			CustomLog.instance.addLog(handler);
			new GameObject("particles").AddComponent<EditorParticles>();
			EngineHost.RunFrames(2);
			CustomLog.instance.removeLog(handler);
			Say("EditorParticles logged: {0}", string.Join(" / ", lines));

			// testRestart: reset_game has no action; show_opt would open the options window.
			GameObject reset = new GameObject("reset_game");
			reset.AddComponent<testRestart>();
			reset.SendMessage("xOnTouchBegan", new TouchData(0));
			Say("testRestart reset_game: options window open {0}", MenuCamera.optWindow != null);

			// LightSprite: two 256-wide lights 0.6 apart (they reach 2 units) dim each other; a neighbour at
			// most halves a light.
			LightSprite a = Light("light_a", 0f);
			LightSprite b = Light("light_b", 0.6f);
			EngineHost.Step();
			LightSprite.testOverlay();
			Say("LightSprite overlap: attenuation {0:0.00} and {1:0.00}, tint {2}", a.attenuation, b.attenuation, a.sprites[0].color);
			a.light_alpha = 0.5f;
			Say("LightSprite light_alpha 0.5: tint {0}", a.sprites[0].color);

			// XScaleModifayer: scales an object to XMaxSize percent of the screen width.
			GameObject wide = new GameObject("wide");
			EngineHost.SetRendererSize(wide.AddComponent<MeshRenderer>(), new Vector2(4f, 1f));
			XScaleModifayer xs = wide.AddComponent<XScaleModifayer>();
			xs.calulateStartOnly = true;
			Say("XScaleModifayer 10% of {0} px: scale x {1:0.000}, width {2:0.0} px", Screen.width, wide.transform.localScale.x, PreviewScreenUtil.getObjectBounds(wide).width);
			// With scaleDownOnly (set before it wakes) a narrower object keeps its size.
			GameObject narrow = new GameObject("narrow");
			narrow.SetActive(false);
			EngineHost.SetRendererSize(narrow.AddComponent<MeshRenderer>(), new Vector2(0.5f, 1f));
			narrow.AddComponent<XScaleModifayer>().scaleDownOnly = true;
			narrow.SetActive(true);
			Say("XScaleModifayer scaleDownOnly on {0:0.0} px: scale x {1:0.000}", PreviewScreenUtil.getObjectBounds(narrow).width, narrow.transform.localScale.x);

			// ScreenPlacementExtension: puts objects at each screen position through the main camera.
			GameObject corner = new GameObject("corner");
			corner.ScreenPlacement(ScreenPosition.UpperLeft);
			Vector3 ul = corner.transform.position;
			List<string> spots = new List<string>();
			for(ScreenPosition p = ScreenPosition.UpperLeft; p <= ScreenPosition.LowerRight; p++)
			{
				corner.transform.ScreenPlacement(p, new Vector2(64f, 36f));
				spots.Add(string.Format(CultureInfo.InvariantCulture, "{0} ({1:0.00}, {2:0.00})", p, corner.transform.position.x, corner.transform.position.y));
			}
			Say("ScreenPlacement upper left ({0:0.00}, {1:0.00}); with (64, 36) px: {2}", ul.x, ul.y, string.Join(", ", spots));
			return sb.ToString();
		}

		static LightSprite Light(string name, float x)
		{
			GameObject go = new GameObject(name);
			go.transform.position = new Vector3(x, 0f, 0f);
			LightSprite l = go.AddComponent<LightSprite>();
			l.sprites.Add(go.AddComponent<tk2dSprite>());
			return l;
		}
	}
}
