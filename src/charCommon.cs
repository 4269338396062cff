using UnityEngine;

/// <summary>
/// Health of a character. At 0 or below it dies: its object goes inactive and takes no more damage.
/// </summary>
[System.Serializable]
public class charCommon : MonoBehaviour
{
	public float health = 100;

	public void damage(float amount)
	{
		if (health <= 0)
			return;

		health -= amount;
		Debug.Log(name + " takes " + amount + " damage, health " + health);

		if (health <= 0)
		{
			Debug.Log(name + " dies");
			gameObject.active = false;
		}
	}

	public void Main() {}
}
