using UnityEngine;

/// <summary>
/// A ship; health 1 is full, at 0 it sinks.
/// </summary>

public class GameShip : MonoBehaviour
{
	public int type;
	public float health = 1f;

	public void Rename (string newName) { name = newName; }

	public void AdjustHP (float amount, float delay, GameShip attacker, float multiplier)
	{
		health = System.Math.Max(0f, health + amount);

		if (health == 0f)
		{
			if (MyPlayer.ship == this) MyPlayer.ship = null;
			Destroy(gameObject);
		}
	}
}
