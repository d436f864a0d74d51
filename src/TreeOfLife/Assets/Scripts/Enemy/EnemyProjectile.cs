/*
 * Handles hits for projectile enemies without hurt animation or shields: a body hit that drops
 * life to zero destroys the projectile, with ProjectileLerp taking precedence over Projectile.
 */
using UnityEngine;

public class EnemyProjectile : Enemy 
{
	public EnemyProjectile()
	{

	}

	public override bool OnEnemyIsHurt(int hit = 1,bool launchAnimHurt = true, GameObject hurted = null)
	{
		if(IsBodyHurted(hurted)){
			life-=hit;
			if(life <= 0) {

				if(GetComponent<ProjectileLerp>()){
					GetComponent<ProjectileLerp>().LaunchDestroy();
				}
				else if(GetComponent<Projectile>())
				{
					GetComponent<Projectile>().LaunchDestroy();
				}
				return true;
			}
		}

		return false;
	}

}
