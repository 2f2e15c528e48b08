/*
 * Holds a character's tunable stats and health, and handles death. Once health is at or below zero
 * the character is marked dead. While no one controls it, a death timer counts down, after which
 * it is disabled, tagged Enemy and deactivated.
 */
using UnityEngine;

public class CharacterStats : MonoBehaviour
{
	[SerializeField] private float moveSpeed = 1f;
	[SerializeField] private float jumpForce = 1f;
	[SerializeField] private float attackDamage = 1f;
	[SerializeField] private float baseHealth = 1f;
	[SerializeField] private float cameraOffset = 1f;
	[SerializeField] private float deathTimer = 30f;

	[SerializeField] private bool airControl;
	[SerializeField] private bool canFly;

	[SerializeReference] private bool isDead;
	[SerializeReference] private bool isControlled;

	public float currentHealth;

	void Awake()
	{
		// Awake runs before any Start, so other components can read full health from their Start.
		currentHealth = baseHealth;
	}

	private void Update()
	{
		if (currentHealth <= 0)
		{
			isDead = true;
			
			// The countdown pauses while the character is controlled. For example, with deathTimer
			// 30, an uncontrolled dead character is deactivated about 30 s later.
			if (!isControlled)
			{
				deathTimer -= Time.deltaTime;
			}

			if (deathTimer <= 0)
			{
				if (gameObject.GetComponent<Action>() != null)
				{
					gameObject.GetComponent<Action>().DisableObject();
				}
				gameObject.tag = "Enemy";
				Debug.Log(name + " died!");
				gameObject.SetActive(false);
			}
		}

	}

	public float GetMoveSpeed() { return moveSpeed; }

	public float GetJumpForce() { return jumpForce; }

	public float GetCameraOffset() { return cameraOffset; }

	public bool GetAirControl() { return airControl; }

	public bool GetCanFly() { return canFly; }

	public float GetAttackDamage() { return attackDamage; }

	public float GetBaseHealth() { return baseHealth; }

	public float GetCurrentHealth() { return currentHealth; }

	public void SetCurrentHealth(float health) { currentHealth = health; }

	public void SetIsDead(bool dead) { isDead = dead; }

	public bool GetIsDead() { return isDead; }

	public void SetIsControlled(bool controlled) { isControlled = controlled; }

	public bool GetIsControlled() { return isControlled; }

	public float GetDeathTimer() { return deathTimer; }
}
