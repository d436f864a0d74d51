/*
 * Groups the scene objects the player must clear to earn a reward. Positions are queued with
 * AddObjectToInstantiate before InitChallenge runs. InitChallenge then instantiates the prefab at
 * each queued position under the container and sets up any SecretSquare component for the
 * challenge type. It also tags every tracked object with a ChallengeObjectProperties that points
 * back to the challenge. As objects are cleared, RemoveObject reports when the challenge is done,
 * and OnTimeOutChallenge hides whatever is left.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;
using System.Linq;


public class Challenge { // pour gérer un challenge

	
	private TypeChallenge type;
	private List<GameObject> listObjectChallenge;
	private TypeReward reward;
    private TypePowerUp typeRewardPowerUp;
	public Vector2 rewardPosition = Vector2.zero;
	private GameObject challengeGoContainer;
	public bool isCompleted = false;
	public ChallengePlace place = ChallengePlace.Level;
	public int  indexLevel = -1;
	private GameObject prefabToInstantiate;
	public GameObject objectToActivateAtEnd;
	public GameObject objectRefToPositionForReward;
	private Vector3 vectorToAdd;
	/// <summary>
	/// Countdown used only by Bonus_Object challenges in RemoveObject. The caller must set it,
	/// because with the default 0 the first removal already completes the challenge (0 - 1 = -1).
	/// </summary>
	public int nbrChallengeObject = 0;

	/// <summary>
	/// Filled by AddObjectToInstantiate and read by InitChallenge; it stays null until the first
	/// position is queued.
	/// </summary>
	private List<TransformProperties> toInstantiateForChallenge;

	public Challenge(TypeChallenge typeChallenge, TypeReward rewardChallenge, int indexLevel = -1, GameObject parent = null, GameObject prefabToInstantiate = null){
		type = typeChallenge;
		reward = rewardChallenge;
		challengeGoContainer = parent;
		this.prefabToInstantiate = prefabToInstantiate;
		this.indexLevel = indexLevel;
	}

	public TypeChallenge GetChallengeType(){
		return type;
	}

	public TypeReward GetChallengeReward(){
		return reward;
	}

	public List<TransformProperties> GetTransformProperties(){
		return toInstantiateForChallenge;
	}
	public void SetRewardPowerUpLoot(TypePowerUp typeReward){
        typeRewardPowerUp = typeReward;
    }

    public TypePowerUp GetRewardPowerUpType(){
        return typeRewardPowerUp;
    }

    public GameObject ThereIsRewardPosition(){ // il existe une position et pas un placement random
		return objectRefToPositionForReward;
	}
	
	/// <summary>
	/// Only x and y of the offset are added, and z comes from the reference object. For example, a
	/// reference at (2,3,1) with offset (0.5,1,9) gives (2.5,4,1). This needs the GameObject
	/// overload of SetRewardPosition to have run first.
	/// </summary>
	public Vector3 GetRewardPositionVector(){
		Vector3 res = objectRefToPositionForReward.transform.position;
		res.x += vectorToAdd.x;
		res.y += vectorToAdd.y;

		return res;
	}
	
	
	public void SetRewardPosition(GameObject position, Vector3 addPosition){
		objectRefToPositionForReward = position;
		vectorToAdd = addPosition;
	}

	public GameObject GetFirstGo(){
		return (listObjectChallenge != null && listObjectChallenge.Count > 0) ? listObjectChallenge[0] : null;
	}
	
	public void SetRewardPosition(Vector2 newRewardPosition){

	}

	/// <summary>
	/// The list is created lazily and duplicates are ignored, so an object counts only once toward
	/// completion.
	/// </summary>
	public void AddObject(GameObject obj){
		if(listObjectChallenge == null){
			listObjectChallenge = new List<GameObject>();
		}
		if(!listObjectChallenge.Contains(obj)){
			listObjectChallenge.Add(obj);
		}
	}


	/// <summary>
	/// Non-bonus challenges complete when the tracked list becomes empty. Bonus_Object decrements
	/// the counter on every call, whether or not the object was in the list, so with
	/// nbrChallengeObject = 3 the third call returns true.
	/// </summary>
	public bool RemoveObject(GameObject obj){
		if(listObjectChallenge != null && listObjectChallenge.Contains(obj)){
			listObjectChallenge.Remove(obj);
		}
		
		if(type != TypeChallenge.Bonus_Object){
			if(listObjectChallenge.Count == 0){
				return true;			
			}
		}else{
			// case bonus object -> need all the object to make the number of element to find -> then - 1
			nbrChallengeObject --;
			if(nbrChallengeObject <= 0){
				return true;
			}
			
		}
		
		return false;
	}

	public void AddObjectToInstantiate(TransformProperties keyPlace){
		if(toInstantiateForChallenge == null){
			toInstantiateForChallenge = new List<TransformProperties>();
		}
		toInstantiateForChallenge.Add(keyPlace);
	}
	/// <summary>
	/// The positions must be queued first. The final loop tags every tracked object, including
	/// objects added earlier through AddObject, not only those generated here.
	/// </summary>
	public void InitChallenge(TypeReward newTypeRewar, int floor, TypePowerUp powerUpType = TypePowerUp.NONE, OnGameEvent OnGameEvent = null, int nbrPowerAttack = 0){
		reward = newTypeRewar;
		typeRewardPowerUp = powerUpType;
		// instancie objet in gonction des vector que l'on a
		// envoie à chaque objet son event
		// créer les chllengeObject sur chaque objet 
		GameObject goChallengeObject;
		

		if(toInstantiateForChallenge != null && toInstantiateForChallenge.Count > 0){
			foreach(TransformProperties position in toInstantiateForChallenge){
				goChallengeObject = GenerateChallengeGO(position.GetPos().x, position.GetPos().y);
				SecretSquare square = null;
				switch (type) {
					case TypeChallenge.Chasseur_de_tresor:	
						square = goChallengeObject.GetComponent<SecretSquare>();
						if(square != null){
							square.onGameEvent = OnGameEvent;
							square.SetFloor(floor);
							// Breakable objects take an offset 0.1 above the spawn point, and
							// other kinds 0.9 below it. For example, a spawn at (4,2) gives
							// (4,2.1) or (4,1.1).
							if(square.typeSecretSquare == TypeSecretSquare.BreakableObject){
								square.toAddX = position.GetPos().x;
								square.toAddY = position.GetPos().y + 0.1f;
							}else{
								square.toAddX = position.GetPos().x;
								square.toAddY = position.GetPos().y - 0.9f;
							}
						}
						break;
					case TypeChallenge.Secret_Power_Attack: 
						square = goChallengeObject.GetComponent<SecretSquare>();

						if(square != null){
							square.onGameEvent = OnGameEvent;
							square.SetFloor(floor);
							if(square.typeSecretSquare == TypeSecretSquare.SecretAttack){
								Vector3 rot = position.GetRotation();
								goChallengeObject.transform.rotation = Quaternion.Euler(rot);
								// Only a z rotation of exactly 270 shifts the offset left by 0.5,
								// and any other rotation shifts it right. y always drops by 0.35,
								// so (4,2) at 270 gives (3.5,1.65).
								if(rot.z == 270f){
									square.toAddX = position.GetPos().x - 0.5f;
									square.toAddY = position.GetPos().y - 0.35f;
								}else{
									square.toAddX = position.GetPos().x + 0.5f;
									square.toAddY = position.GetPos().y - 0.35f;
								}

								// The cap keeps level between 1 and 6: an input of 8 gives level
								// 6, and 0 gives level 1.
								if(nbrPowerAttack > 5){
									nbrPowerAttack = 5;
								}
								square.level = nbrPowerAttack +1;
							}
						}

						break;
				}
				
				AddObject(goChallengeObject);
			}
		}

		if(listObjectChallenge != null){
			foreach(GameObject newGo in listObjectChallenge){
				// Attaching the component lets code that holds only the scene object reach this
				// challenge through GetChallenge.
				AddChallengeProperties(newGo, (newTypeRewar == TypeReward.SecretDoor ? Color.red : Color.green));	
			}
		}



		
	}

	private GameObject AddChallengeProperties(GameObject challengeGo, Color debugColor){
		ChallengeObjectProperties challengeObject = challengeGo.AddComponent<ChallengeObjectProperties>();
		challengeObject.SetChallenge(this);

		return challengeGo;
	}

	/// <summary>
	/// Returns null unless both a prefab and a container were given to the constructor. The parent
	/// is set before the world position, so the object lands exactly at (posX, posY) and keeps the
	/// prefab's z. The name joins the prefab name and both coordinates.
	/// </summary>
	private GameObject GenerateChallengeGO(float posX, float posY){
		if(prefabToInstantiate != null && challengeGoContainer != null){
			GameObject generated = UnityEngine.Object.Instantiate<GameObject>(prefabToInstantiate); 
			Vector2 towerPosition = generated.transform.position;
			generated.transform.parent = challengeGoContainer.transform;
			towerPosition.x = posX; 
			towerPosition.y = posY;
			generated.transform.position = towerPosition;
			generated.name = prefabToInstantiate.name + posX + "_" + posY;

			return generated;
		}
		return null;
	}

	/// <summary>
	/// Copies the square's sorting layer onto the generated object's MeshRenderer with order 0. If
	/// the square's own layer id is 0, the first child sprite with a non-zero id is used instead.
	/// Nothing is applied when the square has no SpriteRenderer of its own.
	/// </summary>
	void SetDisplayProperties(GameObject generated, GameObject square){
		SpriteRenderer generatedComponent =square.GetComponent<SpriteRenderer>();
		int layerId = 0;
		if( generatedComponent != null ){
			layerId = generatedComponent.sortingLayerID;
		}
		// case no id for square -> try on child
		if(layerId == 0){
	
			foreach(SpriteRenderer sprite in square.GetComponentsInChildren<SpriteRenderer>()){
				layerId = sprite.sortingLayerID;
				if(layerId != 0){
					break;
				}

			}

		}

		
		if(generatedComponent != null){
			MeshRenderer newSquareComponent = generated.GetComponentInChildren<MeshRenderer>();
			newSquareComponent.sortingLayerID = layerId;
			newSquareComponent.sortingOrder = 0;
		}
	}
	/// <summary>
	/// Objects are only deactivated: they stay in the tracked list, and isCompleted is not changed.
	/// </summary>
	public void OnTimeOutChallenge(){
		if(listObjectChallenge != null){
			foreach(GameObject go in listObjectChallenge){
				go.SetActive(false);
			}
		}
	}

	

	
}

/// <summary>
/// Added to each challenge object by AddChallengeProperties, it holds the back-reference to the
/// owning Challenge.
/// </summary>
public class ChallengeObjectProperties : MonoBehaviour {

	Challenge challenge;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void SetChallenge(Challenge challenge){
		this.challenge = challenge;
	}

	public Challenge GetChallenge(){
		return challenge;
	}



}
