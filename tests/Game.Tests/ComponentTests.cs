/*
 * Checks the smaller components and utilities, partly through the scripted host and partly on
 * objects built by hand: TextAreaMesh wrapping, scrolling and colliders, LightSprite overlap, the
 * ground layers and dark mask in the level, TimePause stacking, Dict lookups and the lines printed
 * by Example.Run. fresh clears the static pauses and resets the engine to an empty scene; boot
 * starts the game with level 1 progress and returns the host's "show" dump. area, wrap and light
 * build bare components for the direct checks.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Host;
using Syletix.Text;
using Syletix.Utils;
using Syletix.Utils.Serializable;
using UnityEngine;
using Xunit;

// TextAreaMesh; LightSprite, LayerAnimator, DarkMask, XScaleModifayer, ScreenPlacementExtension;
// TimePause, CustomLog, Dict, tk2dUI*, EditorParticles, testRestart.
public class ComponentTests
{
	static void fresh()
	{
		// Pauses are static, so they are cleared before the engine reset.
		TimePause.resetAllPauses();
		EngineHost.Reset();
		EngineHost.Step();
	}

	static string boot()
	{
		Play.Boot();
		GameLevel.level = 1;
		GameLevel.level_done = false;
		GameLevel.help_st = new bool[] { true, true, true };
		return Play.Do("show");
	}

	static TextAreaMesh area(float _width, float _height)
	{
		GameObject go = new GameObject("area");
		go.AddComponent<MeshRenderer>();
		TextMesh tm = go.AddComponent<TextMesh>();
		tm.font = new Font();
		tm.anchor = TextAnchor.UpperLeft;
		TextAreaMesh a = go.AddComponent<TextAreaMesh>();
		a.fieldWidth = _width;
		a.fieldHeight = _height;
		return a;
	}

	// Wraps, failing (not hanging) if the wrap never ends; returns the shown lines.
	static string[] wrap(TextAreaMesh _area, string _text)
	{
		_area.text = _text;
		// Runs the wrap on a worker task with a 5 s limit, so an endless wrap fails the case
		// instead of hanging it.
		Assert.True(Task.Run(() => _area.updateTextArea()).Wait(5000), "wrap of \"" + _text + "\" never ended");
		return _area.unityTextMesh.text.Split('\n');
	}

	static LightSprite light(float _x)
	{
		GameObject go = new GameObject("light");
		go.transform.position = new Vector3(_x, 0f, 0f);
		LightSprite l = go.AddComponent<LightSprite>();
		// The light tints its own sprite, so the attenuation can be read from the colour.
		l.sprites.Add(go.AddComponent<tk2dSprite>());
		return l;
	}

	[Fact]
	public void TextAreaWrapsScrollsFitsAndShowsHudTexts()
	{
		string show = boot();
		// The HUD shows the diamonds' integer part.
		Assert.Contains("texts: tk2dCamera/timer_bg/dmnds_tf \"" + (int)GameLevel.diamonds + "\"", show);
		fresh();
		string run = Example.Run();
		Assert.Contains("wrapped to 3 lines shown of 5 (max scroll 2): \"A hero runs through waves |of enemies with sword and |hammer, opens prize boxes \"", run);
		Assert.Contains("scrolled to line 2: \"hammer, opens prize boxes |and gathers gems for the |next level.\"; collider (0.00,0.00)..(2.00,-0.48)", run);
		// A copy from an area that was never enabled.
		GameObject off = new GameObject("off");
		off.SetActive(false);
		off.AddComponent<MeshRenderer>();
		TextMesh mesh = off.AddComponent<TextMesh>();
		mesh.font = new Font();
		mesh.characterSize = 0.1f;
		TextAreaMesh source = off.AddComponent<TextAreaMesh>();
		source.text = "ab cd";
		TextAreaMesh copy = area(2f, 1f);
		copy.copyFrom(source);
		Assert.Equal("ab cd", copy.unityTextMesh.text);
	}

	[Fact]
	public void LightGroundAndMaskInTheLevelAndExample()
	{
		boot();
		Play.Do("tap MenuPlay");
		for(int i = 0; i < 100 && GameLevel.player == null; i++)
		{
			Play.Do("frames 10");
		}
		Vector3 mask = Play.Find("tk2dCamera/dark").transform.localScale;
		// 15.34 / 7.67 = 2, times (1280/720) / (4/3) = 1.333, gives 2.667: the mask is widened
		// from 4:3 to the screen while y stays 2.
		Assert.Equal(15.34f / 7.67f * (1280f / 720f) / (4f / 3f), mask.x, 3);
		Assert.Equal(2f, mask.y, 3);
		LayerAnimator ground = SpinePerson.ground;
		GameObject first = ground.game_objects[0];
		Play.Do("seconds 2");
		// After 2 s the first ground piece has moved from the front of game_objects to its end,
		// placed 8 units past game_objects[2].
		Assert.NotSame(first, ground.game_objects[0]);
		Assert.Same(first, ground.game_objects.Last());
		Assert.Equal(ground.game_objects[2].transform.position.x + 8f, first.transform.position.x, 1);
		FireBall ball = null;
		for(int i = 0; i < 200 && ball == null; i++)
		{
			Play.Do("frames 10");
			ball = Object.FindObjectsOfType<FireBall>().FirstOrDefault(b => b.exploded);
		}
		Assert.NotNull(ball);
		float alpha = ball.light_sprite.light_alpha;
		Play.Do("frames 5");
		// Within 5 frames of an explosion the ball's light has faded below 80% of its alpha.
		Assert.True(ball.light_sprite.light_alpha < alpha * 0.8f);
		fresh();
		string run = Example.Run();
		Assert.Contains("LightSprite overlap: attenuation 0.50 and 0.60", run);
		Assert.Contains("XScaleModifayer 10% of 1280 px: scale x 0.341, width 128.0 px", run);
		Assert.Contains("XScaleModifayer scaleDownOnly on 46.9 px: scale x 1.000", run);
		Assert.Contains("UpperLeft (-6.14, 3.46), UpperMiddle (0.68, 3.46)", run);
		Assert.Contains("LowerMiddle (0.68, -3.46), LowerRight (6.14, -3.46)", run);
	}

	[Fact]
	public void UtilitiesInTheExampleAndShowOpt()
	{
		fresh();
		string run = Example.Run();
		Assert.Contains("TimePause off after gameTimeScale 0.5: timeScale 0.5, any pause False", run);
		Assert.Contains("tk2dUITime deltaTime paused 0.0500, running 0.0167", run);
		Assert.Contains("tk2dUISpriteAnimator clip time after 10 frames 0.167", run);
		Assert.Contains("tk2dUITouch from touch: Moved,1,(5.0, 6.0),(1.0, 0.0),0.016666668", run);
		Assert.Contains("Dict keys gems,level, values 7,3, gems 7, has level True, has armor False", run);
		Assert.Contains("CustomLog.example made \"[EXAMPLE!] CustomLog\" showing \"CustomLog Test!\"", run);
		Assert.Contains("EditorParticles logged: Start 0.26666668 / Update 0.016666668 / Update 0.016666668", run);
		boot();
		Play.Do("tap show_opt");
		string show = Play.Do("show");
		Assert.Contains("pauses: optWindow", show);
		Assert.Contains("windows: OptWindow(Clone)", show);
	}

	[Fact]
	public void TimePauseStacksAndSoundResumesOnlyWhenNoPauseHoldsIt()
	{
		fresh();
		// "quiet" pauses time without holding the sound.
		TimePause.setPauseON("menu");
		TimePause.setPauseON("tutorial");
		TimePause.setPauseON("quiet", false);
		Assert.Equal(0f, Time.timeScale);
		TimePause.setPauseOFF("menu");
		// Releasing "menu" keeps the sound paused while "tutorial" still holds it; releasing that
		// resumes it, though "quiet" keeps timeScale at 0.
		Assert.True(AudioListener.pause);
		TimePause.setPauseOFF("tutorial");
		Assert.False(AudioListener.pause);
		Assert.Equal(0f, Time.timeScale);
	}

	[Fact]
	public void DictThrowsOnAMissingKey()
	{
		Dict<string, int> d = new Dict<string, int>();
		d.Add("gems", 5);
		// The getter and the setter both throw on a missing key.
		Assert.Throws<KeyNotFoundException>(() => d["armor"]);
		Assert.Throws<KeyNotFoundException>(() => d["armor"] = 1);
	}

	[Fact]
	public void TextAreaSplitsWidensGrowsAndClampsTheScroll()
	{
		fresh();
		TextAreaMesh a = area(0.8f, 1f);
		// A word too long for width 0.8 is cut into 10-character pieces; each line but the last
		// keeps its trailing space.
		Assert.Equal(new[] { "ab ", "abcdefghij ", "klmnopqrst ", "uvwxyz end" }, wrap(a, "ab abcdefghijklmnopqrstuvwxyz end"));
		Assert.Equal(new[] { "abcdefghij ", "xy" }, wrap(a, "abcdefghij xy"));
		a.fieldWidth = 0.05f;
		// A width too narrow for one character grows to 0.08; likewise height 0.1 grows to 0.16
		// below.
		Assert.Equal(new[] { "a ", "b" }, wrap(a, "ab"));
		Assert.Equal(0.08f, a.fieldWidth, 3);
		a.fieldWidth = 2f;
		a.fieldHeight = 0.1f;
		wrap(a, "ab cd");
		Assert.Equal(0.16f, a.fieldHeight, 3);
		a.scrollLine = 5;
		a.setScrollLine();
		// Out-of-range scrollLine 5 is clamped to 0 when there is only one line.
		Assert.Equal(0, a.scrollLine);
		Assert.Equal(1, a.numLines);
		Assert.Equal("ab cd", a.unityTextMesh.text);
		a.fieldWidth = 0.8f;
		a.fieldHeight = 0.5f;
		wrap(a, "one two three four five six seven eight nine ten eleven twelve");
		// The twelve words take 7 lines with 3 shown, so the last start line is 4; 99 clamps to
		// it.
		Assert.Equal(4, a.maxScrollLine);
		a.scrollLine = 99;
		a.setScrollLine();
		Assert.Equal(new[] { "eight nine ", "ten eleven ", "twelve" }, a.unityTextMesh.text.Split('\n'));
		// A shorter text keeps the clamped line and shows its window.
		Assert.Equal(new[] { "five six ", "seven ", "eight" }, wrap(a, "one two three four five six seven eight"));
		Assert.Equal(2, a.scrollLine);
		a.scrollLine = -3;
		// A negative scroll line clamps to 0.
		a.setScrollLine();
		Assert.Equal("one two ", a.unityTextMesh.text.Split('\n')[0]);
	}

	[Fact]
	public void TextAreaFitsBoxOrPolygonToFieldOrText()
	{
		fresh();
		TextAreaMesh a = area(2f, 1f);
		a.colliderType = 1;
		wrap(a, "ab cd");
		BoxCollider box = a.GetComponent<BoxCollider>();
		// Box type 1 fitted to the text "ab cd"; rect type 1 then uses the 2 by 1 field with depth
		// 0.15.
		Assert.Equal(0.2f, box.center.x, 3);
		Assert.Equal(-0.08f, box.center.y, 3);
		a.colliderRectType = 1;
		a.updateTextArea();
		Assert.Equal(new Vector3(2f, 1f, 0.15f), box.size);
		a.colliderType = 2;
		a.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
		a.updateTextArea();
		Assert.True(a.GetComponent<BoxCollider>() == null);
		// Type 2 swaps the box for a polygon whose points undo the 0.5 scale: 2 / 0.5 = 4 and -1 /
		// 0.5 = -2.
		Assert.Equal(new Vector2(4f, -2f), a.GetComponent<PolygonCollider2D>().points[2]);
	}

	[Fact]
	public void LightsRecheckTheirOverlapEveryFifthOfASecond()
	{
		fresh();
		// A fresh static list, so lights from other cases are not counted.
		LightSprite.activeLights = new List<LightSprite>();
		LightSprite a = light(0f);
		LightSprite b = light(0.6f);
		LightSprite far = light(10f);
		EngineHost.Step();
		LightSprite.testOverlay();
		// _a and _b lie 0.6 apart and overlap; _far, alone, keeps attenuation 1.
		Assert.Equal(1f, far.attenuation);
		// LateUpdate rechecks every 0.2 s.
		b.transform.position = new Vector3(-10f, 0f, 0f);
		// 5 frames (about 0.08 s) is before the next recheck, so 0.5 stays; 10 more pass 0.2 s,
		// and both lights return to 1.
		EngineHost.RunFrames(5);
		Assert.Equal(0.5f, a.attenuation, 3);
		EngineHost.RunFrames(10);
		Assert.Equal(1f, a.attenuation);
		Assert.Equal(1f, b.attenuation);
		Assert.Equal(1f, a.sprites[0].color.r);
	}
}
