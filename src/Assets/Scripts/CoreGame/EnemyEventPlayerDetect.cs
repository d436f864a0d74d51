/*
 * Reports a player entering, staying in or leaving a trigger area to the callback given to
 * InitDetector. InitDetector uses this object's own Collider2D or, when there is none, builds a 5
 * by 1 trigger box on the "EnemyDetect" layer. Each trigger contact from an object that is both on
 * a player layer and carries a player tag calls the callback with that object, and an exit calls
 * it with null.
 */
using UnityEngine;

public class EnemyEventPlayerDetect : MonoBehaviour
{
	public float speedMult;
	public SpineEntity.STATE stateToUp;

	private OnDetectEvent OnDetectEvent;

	private Collider2D coll;

	public void InitDetector(OnDetectEvent detectEvent)
	{
		OnDetectEvent = detectEvent;

		if (coll == null)
		{
			coll = GetComponent<Collider2D>();
		}

		if (coll == null)
		{
			// CreateGoCheck parents the box to this object's parent, so the box is a sibling
			// placed at local (-12, 1.5) in the parent's space.
			GameObject DetectCollider = CreateGoCheck("DetectCollider", gameObject, new Vector3(- 12, 1.5f, 0));
			BoxCollider2D boxColl = DetectCollider.AddComponent<BoxCollider2D>();
			DetectCollider.layer = LayerMask.NameToLayer("EnemyDetect");
			boxColl.isTrigger = true;
			boxColl.size = new Vector2(5, 1);
			coll = boxColl;
        }
    }

	protected GameObject CreateGoCheck(string name, GameObject parent, Vector3 position)
	{
		GameObject goCheck = new GameObject(name);
		goCheck.transform.SetParent(parent.transform.parent, true);
		goCheck.transform.localPosition = position;

		return goCheck;
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		ProcessEvent(other);
	}

	void OnTriggerStay2D(Collider2D other)
	{
		ProcessEvent(other);
	}

	void OnTriggerExit2D(Collider2D other)
	{
		ProcessEvent(other, false);
	}

    /// <summary>
    /// Enter and stay report the player on every contact frame. Exit reports null so the listener
    /// can drop its target.
    /// </summary>
    void ProcessEvent(Collider2D other, bool isDetected = true)
	{
		if (OnDetectEvent != null)
		{
			if (other.gameObject.layer == LayerMask.NameToLayer("Player")
					|| other.gameObject.layer == LayerMask.NameToLayer("Player2"))
			{
				if (other.gameObject.tag == "Player" || other.gameObject.tag == "Player2")
				{
					if (isDetected)
					{
						OnDetectEvent(gameObject, other.gameObject);
					}
					else
					{
						OnDetectEvent(gameObject, null);
					}
				}
			}
		}
	}
}
