/*
 * Passes the GameObject of any Player, Wool or Box collider entering this trigger to the first
 * OrganDeadLineInterface found on that collider or its parents.
 */
using UnityEngine;
using System.Linq;

public class OrganDeadLine : MonoBehaviour {

	void OnTriggerEnter2D (Collider2D obj)
	{
		if (obj.CompareTag ("Player") || obj.CompareTag ("Wool") || obj.CompareTag ("Box")) {
			obj.GetComponentsInParent<Component> ().OfType<OrganDeadLineInterface> ().FirstOrDefault ().DeadLineHit (obj.gameObject);
		}
	}
}

public interface OrganDeadLineInterface
{
	void DeadLineHit (GameObject obj);
}
