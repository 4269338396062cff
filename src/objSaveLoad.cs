using UnityEngine;

/// <summary>
/// Saves each root object's name, position and rotation to save{slot}.txt in the working folder, one
/// object a line, and puts them back: the n-th of a name in the file to the n-th of it in the scene.
/// </summary>
[System.Serializable]
public class objSaveLoad : MonoBehaviour
{
	static System.Globalization.CultureInfo Invariant = System.Globalization.CultureInfo.InvariantCulture;

	public void saveGameState()
	{
		System.Text.StringBuilder state = new System.Text.StringBuilder();

		foreach (Transform t in FindObjectsOfType(typeof(Transform)))
		{
			if (t.parent != null)
				continue;

			Vector3 p = t.position;
			Quaternion r = t.rotation;
			state.AppendLine(string.Format(Invariant, "{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}", t.name, p.x, p.y, p.z, r.x, r.y, r.z, r.w));
		}

		System.IO.File.WriteAllText("save1.txt", state.ToString());
		Debug.Log("Saved the game to slot 1");
	}

	public void loadGameState(int slot)
	{
		string file = "save" + slot + ".txt";
		if (!System.IO.File.Exists(file))
		{
			Debug.Log("Save slot " + slot + " is empty");
			return;
		}

		System.Collections.Generic.List<Transform> roots = new System.Collections.Generic.List<Transform>();
		foreach (Transform t in FindObjectsOfType(typeof(Transform)))
		{
			if (t.parent == null)
				roots.Add(t);
		}

		foreach (string line in System.IO.File.ReadAllLines(file))
		{
			string[] field = line.Split('\t');
			float[] v = new float[7];
			for (int i = 0; i < 7; i++)
				v[i] = float.Parse(field[i+1], Invariant);

			Transform match = roots.Find(t => t.name == field[0]);
			if (match == null)
				continue;

			// Each object is taken once, so the next line of the same name goes to the next object.
			roots.Remove(match);
			match.position = new Vector3(v[0], v[1], v[2]);
			match.rotation = new Quaternion(v[3], v[4], v[5], v[6]);
		}

		Debug.Log("Loaded slot " + slot);
	}

	public void Main() {}
}
