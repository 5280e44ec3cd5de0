/*
 * Moves a projectile along a shallow sine arc toward the player and tilts it to follow the arc.
 * When it reaches the player's x position it hits the player. It adds itself to
 * GameLevel.battle_objects in Start, and removes itself in explode and again, if still listed, in
 * OnDestroy.
 */
using UnityEngine;

public class ArrowBullet : FireBall
{
	public float start_y;

	public float end_x;

	public float distance;

	public override void Start()
	{
		GameLevel.battle_objects.Add(base.gameObject);
		trail = GetComponent<ParticleSystem>();
	}

	public override void move()
	{
		if (exploded)
		{
			return;
		}
		if (GameLevel.player_dead || GameLevel.player.dead)
		{
			explode();
			return;
		}
		// The horizontal step adds the bullet's own speed to the ground scroll scaled by the
		// player's speed, using smoothed frame time.
		now_x += (speedX + ground.speedX * SpinePerson.player_speed) * Time.smoothDeltaTime;
		// The angle maps the remaining gap to 0..π. With a gap equal to distance, the angle is π,
		// sin is 0 and y is start_y. At half the distance the angle is π/2, giving start_y + 0.14.
		float arcAngle = (now_x - GameLevel.player.now_x) / distance * Mathf.PI;
		float wave = Mathf.Sin(arcAngle);
		now_y = start_y + wave * 0.14f;
		base.transform.position = new Vector3(now_x, now_y, base.transform.position.z);
		wave = 1f - wave;
		// The tilt is 0° at the arc's peak and up to 5° away from it. The sign flips at π/2, so at
		// angle π (1 - 0) × -5 gives -5°.
		wave = ((!(arcAngle > 1.57079637f)) ? (wave * 5f) : (wave * -5f));
		Quaternion rotation = Quaternion.identity;
		rotation.eulerAngles = new Vector3(0f, 0f, wave);
		base.transform.rotation = rotation;
		// Reaching or passing the player's x counts as a hit.
		if (now_x <= GameLevel.player.now_x)
		{
			explode(GameLevel.player);
		}
	}

	public override void explode(SpinePerson _pers = null)
	{
		GameLevel.battle_objects.Remove(base.gameObject);
		exploded = true;
		if (_pers != null)
		{
			SpinePerson.attackTo(_pers, fight_power, fight_damage, attack_effect, shooter);
			strikeEffect(_pers);
		}
		Object.Destroy(base.gameObject);
	}

	private void OnDestroy()
	{
		if (GameLevel.battle_objects.Contains(base.gameObject))
		{
			GameLevel.battle_objects.Remove(base.gameObject);
		}
	}
}
