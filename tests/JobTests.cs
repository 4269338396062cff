/*
 * Plays the scene through text commands and checks walking and turning, the room and board views,
 * the parts menu, linking and tuning parts, labels, thrown traps and their signal parts, the guard
 * bot's patrol and chase, and F5/F6 saving. Static helpers build the command lines for common
 * gestures, so each test is a short script that ends in asserts on positions, links, flags or
 * captured console text. A frame is 0.02 s, so "run 50" is one second of game time.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>Each test builds the start's scene in a fresh working folder and plays it with the start's commands.</summary>
public class JobTests : IDisposable
{
	readonly StringWriter log = new StringWriter();
	/// <summary>
	/// The real console, kept so Dispose can put it back.
	/// </summary>
	readonly TextWriter console = Console.Out;

	/// <summary>
	/// xUnit makes a new instance for each test, so every test starts from a freshly built scene in
	/// its own empty working folder.
	/// </summary>
	public JobTests()
	{
		string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		Directory.CreateDirectory(folder);
		Directory.SetCurrentDirectory(folder);
		Console.SetOut(log);
		Scene.Build();
	}

	public void Dispose() { Console.SetOut(console); }

	/// <summary>
	/// Lines run in order; time moves only on "run n", so input given before it applies to those
	/// frames.
	/// </summary>
	static void Do(params string[] lines) { foreach (string line in lines) Scene.Command(line); }

	static T Get<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

	/// <summary>
	/// A right-button press and release, each given its own frame so both are seen; it toggles
	/// between room and board.
	/// </summary>
	static void Board() { Do("press 1", "run 1", "release 1", "run 1"); }

	/// <summary>The cursor over board square (x, z); square 100, 100 is the centre of the trap camera.</summary>
	static string At(int x, int z) { return "mouse " + (480 + 60 * (x - 100)) + " " + (300 + 60 * (z - 100)); }

	/// <summary>
	/// Runs a frame with the cursor at the target, then releases the left button and runs another
	/// so the release is seen.
	/// </summary>
	static void Drag(string to) { Do(to, "run 1", "release 0", "run 1"); }

	/// <summary>Scrolls the menu to the part of that kind, presses on it and drags it to the cursor place given.</summary>
	static partCommon Take(string kind, string to)
	{
		Camera menu = Get<Camera>("PartsCam");
		// Menu parts are found through their PartBag-tagged children; the first whose parent has
		// the kind's name is taken.
		Transform part = GameObject.FindGameObjectsWithTag("PartBag").Select(bag => bag.transform.parent).First(p => p.name == kind);
		// Scrolls a frame at a time until the part is between 30 and 570 pixels up, holding the
		// cursor at the strip's bottom or top edge, whichever is nearer the part.
		for (float y; (y = menu.WorldToScreenPoint(part.position).y) < 30 || y > 570;)
			Do(y < 30 ? "mouse 80 10" : "mouse 80 590", "run 1");
		// Presses at the part's height, cut to whole pixels, and gives the press a frame.
		Do("mouse 80 " + (int)menu.WorldToScreenPoint(part.position).y, "press 0", "run 1");
		Drag(to);
		return part.GetComponent<partCommon>();
	}

	/// <summary>Back in the room, throws toward the cursor at (x, y) and runs until the trap has landed.</summary>
	static trapCommon Throw(int x = 310, int y = 100)
	{
		Do("press 1", "run 1", "release 1", "run 1", "mouse " + x + " " + y, "press 0", "run 1", "release 0", "run 1");
		// The newest object in Engine.objects that has a trapCommon, which is the trap just
		// thrown.
		trapCommon trap = Engine.objects.Select(g => g.GetComponent<trapCommon>()).Last(t => t);
		// Waits at most 200 frames (4 s); an unlanded trap is still returned, and the caller's
		// asserts show it.
		for (int i = 0; i < 200 && !trap.landed; i++)
			Do("run 1");
		return trap;
	}

	/// <summary>Holds the guard bot still at (x, z).</summary>
	static void Bot(float x, float z)
	{
		// With botCommon off and no velocity, the bot stays where it is put; (8, 8) keeps it away
		// from the traps.
		Get<botCommon>("Bot").enabled = false;
		Get<Rigidbody>("Bot").velocity = Vector3.zero;
		GameObject.Find("Bot").transform.position = new Vector3(x, 0.7f, z);
	}

	[Fact]
	public void WalkPushesThePlayerUpToItsCapAndNotWhileTheBoardIsShown()
	{
		KB_Control player = Get<KB_Control>("Player");
		// A cap of 1 means about 1 unit a second.
		player.speedCap = 1;
		Board();
		Do("axes 1 0", "run 20");
		// While the board is shown, 20 frames of full right input leave the player at x -3.
		Assert.Equal(-3, player.transform.position.x);
		Board();
		// 50 frames is one second of walking once the room is back: x passes -2.5 and z stays 0.
		Do("run 50");
		Assert.True(player.transform.position.x > -2.5f && player.transform.position.z == 0);
		Assert.InRange(player.rigidbody.velocity.magnitude, 0.8f, 1.11f);
	}

	[Fact]
	public void RightClickSwitchesBetweenTheRoomAndTheBoard()
	{
		Board();
		// One toggle turns the room camera off and both board cameras on; a second toggle undoes
		// it.
		Assert.False(Get<Camera>("WorldCam").enabled);
		Assert.True(Get<Camera>("TrapCam").enabled && Get<Camera>("PartsCam").enabled);
		Board();
		Assert.True(Get<Camera>("WorldCam").enabled);
		Assert.False(Get<Camera>("TrapCam").enabled || Get<Camera>("PartsCam").enabled);
	}

	[Fact]
	public void TheMenuScrollsWithinItsLimitsOnlyFromItsStrip()
	{
		Transform menu = GameObject.Find("PartsCam").transform;
		Board();
		// x 300 is outside the menu's strip, so even at the bottom edge nothing scrolls.
		Do("mouse 300 10", "run 20");
		Assert.Equal(200, menu.position.z);
		Do("mouse 80 10", "run 20");
		// 20 frames at the bottom edge move it 2 units, 5 units a second.
		Assert.Equal(198, menu.position.z, 2);
		Do("run 100");
		// 100 more frames would move it 10 more units, yet it stops near 192, the lower limit.
		Assert.InRange(menu.position.z, 191.89f, 192);
		Do("mouse 80 590", "run 300");
		// 300 frames at the top edge would move it 30 units, but it halts at 208, the upper limit.
		Assert.InRange(menu.position.z, 208, 208.11f);
	}

	[Fact]
	public void TheCharacterMovesWithTheAxesTurningAtMost200DegreesASecond()
	{
		Transform mover = GameObject.Find("Mover").transform;
		Do("axes 1 0", "run 10");
		Assert.Equal(8, mover.position.x, 3);
		Vector3 before = mover.position;
		Do("axes 0 1", "run 1");
		// One frame of forward input turns the heading 4 degrees off +x: 200 degrees a second
		// times 0.02 s.
		Assert.Equal(4, Vector3.Angle(mover.position - before, Vector3.right), 2);
		// 30 frames allow 120 more degrees, more than the 86 left, so the next step is straight
		// along +z.
		Do("run 30");
		before = mover.position;
		Do("run 1");
		Assert.Equal(0, Vector3.Angle(mover.position - before, Vector3.forward), 2);
	}

	[Fact]
	public void APartTakenFromTheMenuSnapsToTheBoardLinksAndUnlinks()
	{
		Board();
		partCommon counter = Take("partCounter", At(100, 100));
		// A board square's world x and z are its square numbers, at height 8.
		Assert.Equal(new Vector3(100, 8, 100), counter.transform.position);
		Assert.True(counter.transform.Find("Assembled"));
		Assert.Single(GameObject.FindGameObjectsWithTag("PartBag"), bag => bag.transform.parent.name == "partCounter");
		partCommon delay = Take("partDelay", At(101, 100));
		// The last part dropped is selected and red; the one before turns gray.
		Assert.True(delay.selected && !counter.selected);
		Assert.Equal(Color.red, delay.renderer.material.color);
		Assert.Equal(Color.gray, counter.renderer.material.color);
		// Dropped one square east, the delay links both ways with the counter, and a click sound
		// is logged.
		Assert.Same(delay, counter.linkE);
		Assert.Same(counter, delay.linkW);
		Assert.Contains("sound Sounds/partAttachClick", log.ToString());
		Do(At(101, 100), "press 0", "run 1");
		// Moving the delay two squares north breaks both links.
		Drag(At(101, 102));
		Assert.Null(counter.linkE);
		Assert.Null(delay.linkW);
		Assert.Contains("sound Sounds/partDetachClick", log.ToString());
		Do(At(101, 102), "press 0", "run 1");
		// Dropped over the menu strip at x 80, the part is destroyed, so delay tests false.
		Drag("mouse 80 300");
		Assert.False(delay);
	}

	[Fact]
	public void WAndSTuneOnlyTheSelectedPartWithinZeroTo100()
	{
		Board();
		partCommon counter = Take("partCounter", At(100, 100));
		// Two W presses take the threshold from 1 to 3; four S presses stop at 0 instead of going
		// to -1.
		Do("key w", "run 1", "key w", "run 1");
		Assert.Equal("W/S adjust threshold: 3", counter.settingsDescription);
		for (int i = 0; i < 4; i++)
			Do("key s", "run 1");
		Assert.Equal(0, counter.adjustableSettings[0]);
		partCommon prox = Take("partProx", At(101, 100));
		// The presses reach 100 on the newly selected proximity part, and the counter, no longer
		// selected, keeps its 0.
		for (int i = 0; i < 100; i++)
			Do("key w", "run 1");
		Assert.Equal("W/S adjust range: 100", prox.settingsDescription);
		Assert.Equal(0, counter.adjustableSettings[0]);
	}

	[Fact]
	public void LabelsShowTheTypeTheSidesAndTheSelectedPartsDescription()
	{
		Board();
		partCommon counter = Take("partCounter", At(100, 100));
		// A label matches if its text agrees and its centre and angle are each within half a unit.
		Func<string, float, float, float, bool> shown = (text, x, y, angle) => GUI.labels.Any(l =>
			l.text == text && Math.Abs(l.x - x) < 0.5f && Math.Abs(l.y - y) < 0.5f && Math.Abs(l.angle - angle) < 0.5f);
		Assert.True(shown("Counter", 480, 300, 0));
		// Out is 34 pixels above the square's centre and In is 34 below; the labels 34 pixels east
		// and west are turned 90 degrees.
		Assert.True(shown("Out", 480, 334, 0));
		Assert.True(shown("In", 480, 266, 0));
		Assert.True(shown("Out", 514, 300, 90));
		Assert.True(shown("In", 446, 300, 90));
		Assert.True(shown(counter.description + "\nW/S adjust threshold: 1", 605, 50, 0));
	}

	[Fact]
	public void AThrownTrapFliesTowardTheCursorAndTheBoardKeepsLinkedCopies()
	{
		Bot(8, 8);
		Board();
		Take("partCounter", At(100, 100));
		partCommon delay = Take("partDelay", At(101, 100));
		// W raises the delay's setting to 2 before the throw at (310, 285).
		Do("key w", "press 1", "run 1", "release 1", "run 1", "mouse 310 285", "press 0", "run 1", "release 0", "run 1");
		Assert.Contains("sound Sounds/trapThrow", log.ToString());
		Transform trap = delay.transform.parent;
		Assert.Equal(2, trap.childCount);
		Do("run 5");
		// Five frames in, the trap has moved toward -z and risen above 0.7, still at the player's
		// x of -3.
		Assert.True(trap.position.z < -0.5f && trap.position.y > 0.7f && Math.Abs(trap.position.x + 3) < 0.01f);
		// The board keeps linked copies on the same squares, with the raised setting.
		partCommon[] board = GameObject.FindGameObjectsWithTag("Assembled").Select(a => a.transform.parent.GetComponent<partCommon>()).ToArray();
		Assert.Equal(new Vector3(101, 8, 100), board[1].transform.position);
		Assert.Same(board[1], board[0].linkE);
		Assert.Same(board[0], board[1].linkW);
		Assert.Equal(2, board[1].adjustableSettings[0]);
	}

	[Fact]
	public void ALandingTrapStopsAndSumsItsContactNormals()
	{
		Bot(8, 8);
		Board();
		partCommon land = Take("partLand", At(100, 100));
		// The default throw lands on the floor with an up normal; the trap loses its Rigidbody and
		// stays put for 10 frames.
		trapCommon trap = Throw();
		Assert.True(land.landed);
		Assert.Equal(Vector3.up, trap.surfaceNormal);
		Assert.False(trap.rigidbody);
		Assert.Contains("sound Sounds/trapAttachLowSlow", log.ToString());
		Vector3 stays = trap.transform.position;
		Do("run 10");
		Assert.Equal(stays, trap.transform.position);
		Board();
		// A throw at (400, 300) lands on a surface facing -x.
		Assert.Equal(Vector3.left, Throw(400, 300).surfaceNormal);
	}

	[Fact]
	public void ALandPartTurnsItsOutputsOnAtLanding()
	{
		Bot(8, 8);
		Board();
		Take("partLand", At(100, 100));
		partCommon counter = Take("partCounter", At(101, 100));
		Throw();
		Do("run 2");
		Assert.True(counter.anyInputActive());
	}

	[Fact]
	public void ATimerTurnsOn5SecondsAfterLanding()
	{
		Bot(8, 8);
		Board();
		Take("partTimer", At(100, 100));
		partCommon counter = Take("partCounter", At(101, 100));
		Throw();
		// 240 frames is 4.8 s after landing and the counter is still off; 20 more frames make 5.2
		// s.
		Do("run 240");
		Assert.False(counter.anyInputActive());
		Do("run 20");
		Assert.True(counter.anyInputActive());
	}

	[Fact]
	public void ACounterTurnsOnWhenItsRisingInputsReachItsThreshold()
	{
		Bot(8, 8);
		Board();
		Take("partLand", At(100, 100));
		Take("partCounter", At(101, 100));
		partCommon second = Take("partCounter", At(102, 100));
		// One W raises the second counter's threshold to 2; its input turns on, but none of its
		// outputs do.
		Do("key w", "run 1");
		Throw();
		Do("run 10");
		Assert.True(second.anyInputActive());
		Assert.DoesNotContain(true, second.activeOutputMap);
	}

	[Fact]
	public void ADelayTicksWhileItsInputIsOnAndPassesItOnAfterItsSettingInSeconds()
	{
		Bot(8, 8);
		Board();
		Take("partLand", At(100, 100));
		Take("partDelay", At(101, 100));
		// W sets the delay to 2 s, or 100 frames: after 95 frames the counter is still off, and
		// after 110 it is on.
		Do("key w", "run 1");
		partCommon counter = Take("partCounter", At(102, 100));
		Throw();
		Do("run 25");
		Assert.Contains("sound Sounds/partClockTick", log.ToString());
		Do("run 70");
		Assert.False(counter.anyInputActive());
		Do("run 15");
		Assert.True(counter.anyInputActive());
	}

	[Fact]
	public void AProximityPartIsOnWhileAProxtriggerIsInRange()
	{
		Bot(8, 8);
		Board();
		Take("partLand", At(100, 100));
		Take("partProx", At(101, 100));
		partCommon counter = Take("partCounter", At(102, 100));
		Vector3 trap = Throw().transform.position;
		Do("run 3");
		Assert.False(counter.anyInputActive());
		// 0.8 units west of the landed trap, the bot is in range; back at (8, 8) it is not.
		Bot(trap.x - 0.8f, trap.z);
		Do("run 3");
		Assert.True(counter.anyInputActive());
		Bot(8, 8);
		Do("run 3");
		Assert.False(counter.anyInputActive());
	}

	[Fact]
	public void ALaserIsOnWhileALasertriggerIsFirstInItsBeam()
	{
		Bot(8, 8);
		Board();
		Take("partLand", At(100, 100));
		Take("partLaser", At(101, 100));
		partCommon counter = Take("partCounter", At(102, 100));
		trapCommon trap = Throw(400, 300);
		Do("run 3");
		LineRenderer beam = trap.GetComponent<LineRenderer>();
		Assert.True(beam.enabled);
		// With nothing in the way the beam ends at x -2.65; with the bot at x -1.8 it ends at
		// -1.45, 0.35 short of the bot's centre.
		Assert.Equal(-2.65f, beam.points[1].x, 2);
		Assert.False(counter.anyInputActive());
		Bot(-1.8f, 0);
		Do("run 3");
		Assert.Equal(-1.45f, beam.points[1].x, 2);
		Assert.True(counter.anyInputActive());
		Bot(8, 8);
		Do("run 3");
		Assert.False(counter.anyInputActive());
	}

	[Fact]
	public void ABangWithItsInputOnExplodesOnTheBotBesideIt()
	{
		Bot(-4, -5.05f);
		Board();
		Take("partLand", At(100, 100));
		Take("partExplosive", At(101, 100));
		trapCommon trap = Throw();
		Do("run 2");
		Transform explosion = GameObject.Find("Explosion").transform;
		Assert.Equal(trap.transform.position, explosion.position);
		Assert.False(trap);
		// One blast takes 50 of the bot's health, leaving 50, and pushes it toward -x.
		Assert.Contains("Bot takes 50 damage, health 50", log.ToString());
		Assert.True(Get<Rigidbody>("Bot").velocity.x < -1);
		// The explosion is still there 42 frames after landing and is gone by 57.
		Do("run 40");
		Assert.True(explosion);
		Do("run 15");
		Assert.False(explosion);
	}

	[Fact]
	public void ABangWhoseInputStaysOffDoesNotExplode()
	{
		Bot(8, 8);
		Board();
		Take("partExplosive", At(100, 100));
		trapCommon trap = Throw();
		// With no Land part the input never turns on, so after 20 frames the trap still exists.
		Do("run 20");
		Assert.True(trap);
		Assert.Null(GameObject.Find("Explosion"));
	}

	[Fact]
	public void SignalsPassOnTheSidesTheLabelsShow()
	{
		// The Counter's labels put its In on the west, next to the Land, and an Out on the north.
		Bot(8, 8);
		Board();
		Take("partLand", At(100, 100));
		Take("partCounter", At(101, 100));
		Take("partExplosive", At(101, 101));
		Throw();
		Do("run 3");
		Assert.NotNull(GameObject.Find("Explosion"));
	}

	[Fact]
	public void TheBotPatrolsFromNodeToNodeRoundTheInnerWall()
	{
		botCommon bot = Get<botCommon>("Bot");
		Do("run 1");
		bot.transform.position = new Vector3(6, 0.7f, 6);
		// The bot starts on the first of two nodes; setting navDone makes it plan the leg to the
		// second on the next frame.
		bot.patrolPoints = new[] {new Vector3(6, 0.7f, 6), new Vector3(-6, 0.7f, -6)};
		bot.patrolPointCount = 2;
		bot.currentPatrolIndex = 0;
		bot.GetComponent<charNav>().navDone = true;
		Do("run 1");
		Vector3[] path = bot.GetComponent<charNav>().path;
		Assert.Equal(2, path.Length);
		Assert.Equal(new Vector3(-6, 0.7f, -6), path[1]);
		// The path bends once, at a point whose x times z has magnitude 36, as a corner like (6,
		// -6) would.
		Assert.Equal(36, Math.Abs(path[0].x * path[0].z));
		// Allows up to 30 s for the bot to arrive within half a unit of the end.
		for (int i = 0; i < 1500 && !bot.GetComponent<charNav>().navDone; i++)
			Do("run 1");
		Assert.InRange((bot.transform.position - path[1]).magnitude, 0, 0.5f);
	}

	/// <summary>Sets the bot at (x, z) facing west, with the Player at (px, z); returns it once it chases.</summary>
	static botCommon Chase(float x, float px, float z)
	{
		botCommon bot = Get<botCommon>("Bot");
		Do("run 1");
		bot.transform.position = new Vector3(x, 0.7f, z);
		bot.transform.rotation = Quaternion.LookRotation(Vector3.left);
		// The player stands on the same z line, ahead of the bot when px < x.
		GameObject.Find("Player").transform.position = new Vector3(px, 0.7f, z);
		Do("run 2");
		Assert.Equal("spot", bot.mode);
		Assert.Equal(Vector3.zero, bot.rigidbody.velocity);
		Do("run 37");
		// 39 frames into spotting, the light has narrowed to about 30 degrees, and by 79 frames
		// the bot is chasing.
		Assert.InRange(bot.mySpotlight.spotAngle, 29, 31);
		Do("run 40");
		Assert.Equal("chase", bot.mode);
		return bot;
	}

	[Fact]
	public void TheBotSpotsThePlayerInFrontNarrowsItsLightChasesAndKills()
	{
		Chase(3, 0.5f, -6);
		GameObject player = GameObject.Find("Player");
		// 100 frames of chasing kill the player with a single 1000-damage hit.
		Do("run 100");
		Assert.False(player.active);
		Assert.Single(Regex.Matches(log.ToString(), "Player takes 1000 damage"));
		Assert.Contains("Player dies", log.ToString());
	}

	[Fact]
	public void ABotThatLosesThePlayerSearchesWhereItLastSawItThenPatrols()
	{
		botCommon bot = Chase(3, 1.5f, 0);
		Do("run 1");
		// Moved to x -2, the player is lost; within 100 frames the bot reaches (1.5, 0), where it
		// last saw the player, and 60 frames later it patrols with drag 3.
		GameObject.Find("Player").transform.position = new Vector3(-2, 0.7f, 0);
		Do("run 100");
		Assert.Equal("chase", bot.mode);
		Assert.InRange((bot.transform.position - new Vector3(1.5f, 0.7f, 0)).magnitude, 0, 1);
		Do("run 60");
		Assert.Equal("patrol", bot.mode);
		Assert.Equal(3, bot.rigidbody.drag);
	}

	[Fact]
	public void F6PutsTheObjectsBackWhereF5SavedThem()
	{
		// Every object's position, saved after 20 frames of walking, must come back after 30 more
		// frames.
		Do("axes 1 0", "run 20", "axes 0 0", "key F5", "run 1");
		Vector3[] saved = Engine.objects.Select(g => g.transform.position).ToArray();
		Do("axes 1 0", "run 30", "axes 0 0", "key F6", "run 1");
		Assert.Equal(saved, Engine.objects.Select(g => g.transform.position));
	}

	[Fact]
	public void F6WithNoSaveLogsTheEmptySlotAndMovesNothing()
	{
		Bot(3, 0);
		Do("run 5");
		Vector3[] before = Engine.objects.Select(g => g.transform.position).ToArray();
		// With no F5 in this test, F6 logs slot 1 as empty and every position stays as it was.
		Do("key F6", "run 1");
		Assert.Contains("Save slot 1 is empty", log.ToString());
		Assert.Equal(before, Engine.objects.Select(g => g.transform.position));
	}
}
