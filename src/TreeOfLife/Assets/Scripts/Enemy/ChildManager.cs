/*
 * Gives each direct child of a container its own life points and deactivates a child once hits
 * bring them to 0 or less.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChildManager : MonoBehaviour
{
	public int lifeByChild = 1;

	GameObject childContainer;
	Dictionary<GameObject, int> dicoLifeChild;

	public void InitChildManager(GameObject container)
	{
		childContainer = container;
		dicoLifeChild = new Dictionary<GameObject, int>();
		if(childContainer != null){
			for(int i = 0; i < childContainer.transform.childCount; ++i){
				// Only direct children are tracked, each starting at lifeByChild.
				dicoLifeChild.Add(childContainer.transform.GetChild(i).gameObject, lifeByChild);
			}
		}
	}

	public void DisableAllChild()
	{
		foreach(GameObject child in dicoLifeChild.Keys){
			child.SetActive(false);
		}
	}

	//hurted : collider touché, porté par un enfant du container
	public void ProcessChildHurt(GameObject hurted, int hit)
	{
		GameObject child = GetChildFromHurted(hurted);
		// An inactive child takes no more damage.
		if(child != null && child.activeSelf){
			dicoLifeChild[child] -= hit;
			if(dicoLifeChild[child] <= 0){
				child.SetActive(false);
			}
		}
	}

	GameObject GetChildFromHurted(GameObject hurted)
	{
		Transform current = hurted != null ? hurted.transform : null;
		// Walks up from the hit object to the first tracked ancestor, so a collider deep inside a
		// child still damages that child; if none is found, nothing is damaged.
		while(current != null && !dicoLifeChild.ContainsKey(current.gameObject)){
			current = current.parent;
		}
		return current != null ? current.gameObject : null;
	}
}
