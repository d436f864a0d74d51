/*
 * An enemy that temporarily stands in for another, hidden one. InitChicken stores the replaced
 * object and a duration and hooks a timer into OnUpdateTimeEffect. When the time runs out, the
 * replaced enemy reappears at the chicken's position and the chicken is destroyed; killing the
 * chicken destroys the replaced enemy as well.
 */
using UnityEngine;

public class Chicken : Enemy
{
	GameObject enemyReplaced;
	float durationChicken;
	float currentTimeChicken;

	public void InitChicken(GameObject original, float duration)
	{
		enemyReplaced = original;
		durationChicken = duration;
		currentTimeChicken = 0;
		OnUpdateTimeEffect = UpdateTimeChicken;
	}

	public GameObject GetEnemyReplaced()
	{
		return enemyReplaced;
	}

	protected override void CleanEntityForDie()
	{
		base.CleanEntityForDie();
		//mort en poulet = mort de l'ennemi remplacé
		Destroy(enemyReplaced);
	}

	void UpdateTimeChicken()
	{
		if(currentTimeChicken < durationChicken){
			currentTimeChicken += Time.deltaTime;
		}else{
			RestoreEnemyReplaced();
		}
	}

	void RestoreEnemyReplaced()
	{
		OnUpdateTimeEffect = null;

		enemyReplaced.transform.position = this.transform.position;
		enemyReplaced.SetActive(true);
		enemyReplaced.GetComponent<Enemy>().DisableEffect();

		CameraViewDetect vue = enemyReplaced.GetComponentInChildren<CameraViewDetect>(true);
		if(vue != null){
			vue.EnableComponents(true);
		}

		Destroy(this.gameObject);
	}
}
