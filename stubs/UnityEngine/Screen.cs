// Stand-in for the Unity engine, which cannot be had here: input set by the host, cameras looking
// straight down, time, GUI labels, and the drawing and sound that are kept or printed, not rebuilt.
// Only what the game's scripts, the start and the tests call.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { F5, F6 }

	public enum TextAnchor { MiddleCenter, LowerLeft }

	public static class Screen
	{
		public const int width = 800, height = 600;
	}

	public static class Time
	{
		internal static int frames;
		public const float deltaTime = 0.02f;
		public static float time { get { return frames * deltaTime; } }
	}

	public static class Random
	{
		static System.Random generator = new System.Random();
		public static int seed { set { generator = new System.Random(value); } }
		public static float value { get { return (float)generator.NextDouble(); } }
	}

	/// <summary>Set by the host: a press or release shows as Down or Up on the next frame, a key for one frame.</summary>
	public static class Input
	{
		public static Vector3 mousePosition;
		static bool[] held = new bool[2], down = new bool[2], up = new bool[2];
		static List<string> keys = new List<string>();
		static float horizontal, vertical;

		public static bool GetMouseButton(int button) { return held[button]; }
		public static bool GetMouseButtonDown(int button) { return down[button]; }
		public static bool GetMouseButtonUp(int button) { return up[button]; }
		public static bool GetKeyDown(string key) { return keys.Contains(key.ToLowerInvariant()); }
		public static bool GetKeyDown(KeyCode key) { return GetKeyDown(key.ToString()); }
		public static float GetAxis(string axis) { return axis == "Horizontal" ? horizontal : vertical; }
		public static float GetAxisRaw(string axis) { return GetAxis(axis); }

		public static void Press(int button) { held[button] = down[button] = true; }
		public static void Release(int button) { held[button] = false; up[button] = true; }
		public static void Key(string key) { keys.Add(key.ToLowerInvariant()); }
		public static void SetAxes(float h, float v) { horizontal = h; vertical = v; }

		internal static void Clear()
		{
			down = new bool[2];
			up = new bool[2];
			keys.Clear();
		}
	}

	/// <summary>Looks straight down: screen x is world x, screen y is world z, depth is the height below it.
	/// Its rect is a part of the 800 by 600 screen; its orthographic size is half the rect's height in units.</summary>
	public class Camera : Component
	{
		public Rect rect = new Rect(0, 0, 1, 1);
		public float orthographicSize = 5;

		float PerPixel { get { return 2 * orthographicSize / (rect.height * Screen.height); } }
		Vector3 Centre { get { return new Vector3((rect.x + rect.width / 2) * Screen.width, (rect.y + rect.height / 2) * Screen.height, 0); } }

		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			Vector3 p = transform.position, c = Centre;
			return new Vector3(p.x + (s.x - c.x) * PerPixel, p.y - s.z, p.z + (s.y - c.y) * PerPixel);
		}

		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Vector3 p = transform.position, c = Centre;
			return new Vector3(c.x + (w.x - p.x) / PerPixel, c.y + (w.z - p.z) / PerPixel, p.y - w.y);
		}

		internal bool Holds(Vector3 s)
		{
			return s.x >= rect.x * Screen.width && s.x < (rect.x + rect.width) * Screen.width
				&& s.y >= rect.y * Screen.height && s.y < (rect.y + rect.height) * Screen.height;
		}
	}

	public class Light : Component
	{
		public float spotAngle = 30;
	}

	public class Texture2D : Object {}

	public class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Color color = Color.white;

		public Material(Shader shader) {}

		public void SetColor(string property, Color value) { color = value; }
	}

	public class Renderer : Component
	{
		Material own;
		public Material material { get { return own ?? (own = new Material(null)); } set { own = value; } }
	}

	public class LineRenderer : Renderer
	{
		public Vector3[] points = new Vector3[0];
		public Color startColor, endColor;

		public void SetWidth(float start, float end) {}
		public void SetVertexCount(int count) { Array.Resize(ref points, count); }
		public void SetPosition(int index, Vector3 position) { points[index] = position; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
	}

	public class GUIStyle
	{
		public TextAnchor alignment;

		public GUIStyle(string name) {}
	}

	public static class GUI
	{
		public static Matrix4x4 matrix = Matrix4x4.identity;

		/// <summary>The last frame's labels: the text, the centre of its place in screen pixels from the
		/// bottom left, and the angle it is turned by.</summary>
		public static List<(string text, float x, float y, float angle)> labels = new List<(string, float, float, float)>();

		public static void Label(Rect place, string text, GUIStyle style)
		{
			float x = place.x + place.width / 2, y = place.y + place.height / 2;
			labels.Add((text, matrix.m00 * x + matrix.m01 * y + matrix.m03, Screen.height - (matrix.m10 * x + matrix.m11 * y + matrix.m13),
				(float)(Math.Atan2(matrix.m10, matrix.m00) * 180 / Math.PI)));
		}
	}

	public static class GUIUtility
	{
		public static void RotateAroundPivot(float angle, Vector2 pivot)
		{
			float c = (float)Math.Cos(angle * Math.PI / 180), s = (float)Math.Sin(angle * Math.PI / 180);
			Matrix4x4 m = GUI.matrix;
			GUI.matrix = new Matrix4x4
			{
				m00 = c * m.m00 - s * m.m10, m01 = c * m.m01 - s * m.m11, m03 = c * (m.m03 - pivot.x) - s * (m.m13 - pivot.y) + pivot.x,
				m10 = s * m.m00 + c * m.m10, m11 = s * m.m01 + c * m.m11, m13 = s * (m.m03 - pivot.x) + c * (m.m13 - pivot.y) + pivot.y,
			};
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void DrawRay(Vector3 start, Vector3 direction) {}
	}

	public class AudioClip : Object {}

	public class AudioSource : Component
	{
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { Console.WriteLine("sound " + clip.name + " at " + position); }
	}

	public static class Resources
	{
		/// <summary>No sound ships: a blank clip named by its path.</summary>
		public static Object Load(string path, Type type) { return new AudioClip { name = path }; }
	}
}
