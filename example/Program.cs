// The start: does the host's part. It builds the scene in code (engine scenes are not written here)
// and runs frames on the commands read from standard input, one a line (see README.md).
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Builds the scene once, then hands each line of standard input to Command until ReadLine returns
/// null at the end of input; nothing runs between commands unless a "run" line asks for frames.
/// </summary>
public static class Program
{
	public static void Main()
	{
		Scene.Build();
		for (string line; (line = Console.ReadLine()) != null;)
			Scene.Command(line);
	}
}

public static class Scene
{
	public static void Build()
	{
		// Reset empties Engine.objects and the pending destroys, input and contacts, so the
		// objects made below are the whole scene.
		Engine.Reset();

		// A room of 20 by 20 units, walled on layer 9, with a wall inside it to hide behind.
		Box("Floor", new Vector3(0, -0.5f, 0), new Vector3(22, 1, 22));
		// Layer 9 is the mask (1 << 9) that charNav's linecasts test, so the four outer walls and
		// the inner one block its straight paths; the floor stays on layer 0 and never does.
		Box("Wall", new Vector3(0, 1, 10.5f), new Vector3(22, 2, 1)).layer = 9;
		Box("Wall", new Vector3(0, 1, -10.5f), new Vector3(22, 2, 1)).layer = 9;
		Box("Wall", new Vector3(10.5f, 1, 0), new Vector3(1, 2, 22)).layer = 9;
		Box("Wall", new Vector3(-10.5f, 1, 0), new Vector3(1, 2, 22)).layer = 9;
		// The inner wall stands at x 0 and spans z -3 to 3. It lies between the player at x -3 and
		// the bot at x 3, so a straight line between them is blocked.
		Box("Wall", new Vector3(0, 1, 0), new Vector3(1, 2, 6)).layer = 9;
		// The four NavNode points at (±6, 0.7, ±6) lie beyond both ends of the inner wall, so
		// charNav can chain round it; the tag is what FindGameObjectsWithTag looks for.
		foreach (Vector3 corner in new[] {new Vector3(-6, 0.7f, -6), new Vector3(6, 0.7f, -6), new Vector3(6, 0.7f, 6), new Vector3(-6, 0.7f, 6)})
			Make("NavNode", corner).tag = "NavNode";

		// The world camera over the room; the trap board on the right 80% of the screen, the parts menu
		// on the left 20%.
		Camera worldCam = Cam("WorldCam", new Vector3(0, 20, 0), new Rect(0, 0, 1, 1), 10);
		// Both board cameras sit far from the 22-unit room, at 100 and 200 on x and z. Their rects
		// split the screen across: 0 to 0.2 for parts, 0.2 to 1 for the trap.
		Camera trapCam = Cam("TrapCam", new Vector3(100, 10, 100), new Rect(0.2f, 0, 0.8f, 1), 5);
		Camera partsCam = Cam("PartsCam", new Vector3(200, 10, 200), new Rect(0, 0, 0.2f, 1), 5);

		GameObject trapHolder = Box("Trap", Vector3.zero, Vector3.one * 0.2f);
		Body(trapHolder, 0.15f, 0.5f);
		trapHolder.AddComponent<trapCommon>();
		// KeepOut takes the trap out of Engine.objects after its components have had Awake and
		// Main, so it gets no frames and is not found or shown. It serves only as the original to
		// copy.
		Engine.KeepOut(trapHolder);

		GameObject explosion = Make("Explosion", Vector3.zero);
		explosion.AddComponent<effectExplosion>();
		// Puff must be parented before KeepOut below, whose walk over children then takes it out
		// of the scene too.
		Make("Puff", Vector3.zero).transform.parent = explosion.transform;
		explosion.transform.Find("Puff").gameObject.AddComponent<puff>();
		Engine.KeepOut(explosion);

		// One menu part of each kind, 2 units apart along z, at y 8 under the parts camera.
		Type[] kinds = {typeof(partLand), typeof(partTimer), typeof(partCounter), typeof(partDelay), typeof(partProx), typeof(partLaser), typeof(partExplosive)};
		for (int i = 0; i < kinds.Length; i++)
		{
			// Parts go at z = 206 - 2i, so from 206 for i 0 down to 194 for the seventh kind.
			GameObject part = Box(kinds[i].Name, new Vector3(200, 8, 206 - 2*i), Vector3.one);
			part.AddComponent<Renderer>();
			partCommon common = part.AddComponent<partCommon>();
			// AddComponent has already run partCommon's Awake and Main, so the cameras set here
			// are seen only from Start, which the first Frame sends, onward.
			common.trapCamera = trapCam;
			common.partsCamera = partsCam;
			part.AddComponent(kinds[i]);
			if (part.GetComponent<partExplosive>())
				part.GetComponent<partExplosive>().explosion = explosion.transform;
			// The parent setter keeps the world position, so PartBag ends with a zero local offset
			// and moves with its part.
			Make("PartBag", part.transform.position).transform.parent = part.transform;
			part.transform.Find("PartBag").tag = "PartBag";
		}

		// A height of 1.4 centred at y 0.7 puts the box's bottom on the floor's top at y 0.
		GameObject player = Box("Player", new Vector3(-3, 0.7f, 0), new Vector3(0.7f, 1.4f, 0.7f));
		Body(player, 2, 4);
		KB_Control control = player.AddComponent<KB_Control>();
		control.worldCam = worldCam;
		control.trapCam = trapCam;
		control.partsCam = partsCam;
		control.trapHolder = trapHolder.transform;
		player.AddComponent<charCommon>();

		GameObject bot = Box("Bot", new Vector3(3, 0.7f, 0), new Vector3(0.7f, 1.4f, 0.7f));
		Body(bot, 10, 3);
		bot.AddComponent<charNav>();
		bot.AddComponent<charCommon>();
		// The botCommon is added, and its Awake and Main run, before the Light is made and
		// assigned to mySpotlight.
		bot.AddComponent<botCommon>().mySpotlight = bot.AddComponent<Light>();
		bot.GetComponent<Light>().spotAngle = 60;
		Make("Proxtrigger", bot.transform.position).transform.parent = bot.transform;
		Make("Lasertrigger", bot.transform.position).transform.parent = bot.transform;

		Make("SaveLoad", Vector3.zero).AddComponent<objSaveLoad>();

		GameObject mover = Make("Mover", new Vector3(6, 0.7f, -8));
		mover.AddComponent<CharacterController>();
		mover.AddComponent<Movement>();
	}

	static GameObject Make(string name, Vector3 position)
	{
		GameObject made = new GameObject(name);
		made.transform.position = position;
		return made;
	}

	static GameObject Box(string name, Vector3 position, Vector3 scale)
	{
		GameObject box = Make(name, position);
		box.transform.localScale = scale;
		box.AddComponent<Collider>();
		return box;
	}

	static void Body(GameObject owner, float mass, float drag)
	{
		Rigidbody body = owner.AddComponent<Rigidbody>();
		body.mass = mass;
		body.drag = drag;
	}

	static Camera Cam(string name, Vector3 position, Rect rect, float size)
	{
		Camera cam = Make(name, position).AddComponent<Camera>();
		cam.rect = rect;
		cam.orthographicSize = size;
		return cam;
	}

	/// <summary>mouse X Y, press B, release B, key K, axes H V, run N, show.</summary>
	public static void Command(string line)
	{
		// Null separators split on any whitespace, and empty entries are dropped, so extra spaces
		// are ignored and a blank line does nothing.
		string[] word = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (word.Length == 0)
			return;
		switch (word[0])
		{
			case "mouse": Input.mousePosition = new Vector3(Number(word[1]), Number(word[2]), 0); break;
			case "press": Input.Press(int.Parse(word[1])); break;
			case "release": Input.Release(int.Parse(word[1])); break;
			case "key": Input.Key(word[1]); break;
			case "axes": Input.SetAxes(Number(word[1]), Number(word[2])); break;
			// "run 3" calls Frame three times; zero or a negative count runs none.
			case "run": for (int i = int.Parse(word[1]); i > 0; i--) Engine.Frame(); break;
			case "show": Show(); break;
			default: Console.WriteLine("unknown command: " + line); break;
		}
	}

	/// <summary>
	/// The invariant culture makes "0.5" parse the same whatever the machine's locale.
	/// </summary>
	static float Number(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }

	static void Show()
	{
		// Only objects active in the hierarchy are listed, so objects taken out by KeepOut and
		// inactive ones, such as a dead character, are left out.
		GameObject[] shown = Engine.objects.Where(g => g.activeInHierarchy).ToArray();
		Console.WriteLine("cameras: " + string.Join(" ", shown.Where(g => g.GetComponent<Camera>() && g.GetComponent<Camera>().enabled).Select(g => g.name)));
		// Labels whose anchor falls outside 0 to Screen.width and 0 to Screen.height are not
		// printed.
		foreach (var label in GUI.labels.Where(l => l.x >= 0 && l.x <= Screen.width && l.y >= 0 && l.y <= Screen.height))
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "label \"{0}\" at ({1:0.#}, {2:0.#}){3}",
				label.text.Replace("\n", " / "), label.x, label.y, label.angle == 0 ? "" : " turned " + label.angle));
		foreach (GameObject g in shown)
		{
			Renderer look = g.GetComponent<Renderer>();
			// A LineRenderer is reported by its startColor and, when enabled, by its points; any
			// other Renderer is reported by its material colour.
			LineRenderer beam = look as LineRenderer;
			Light spot = g.GetComponent<Light>();
			Console.WriteLine(g.name + " at " + g.transform.position + (look ? " colour " + (beam ? beam.startColor : look.material.color) : "")
				+ (beam && beam.enabled ? " line " + string.Join(" ", beam.points) : "") + (spot ? " light " + spot.spotAngle + "°" : ""));
		}
	}
}
