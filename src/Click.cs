/*
 * Spawns a copy of m_effect at the world origin on each left-button release.
 */
using UnityEngine;

public class Click : MonoBehaviour
{
	[SerializeField]
	public GameObject m_effect;

	void Update()
	{
		if(Input.GetMouseButtonUp(0)){
			Instantiate(m_effect,Vector3.zero,Quaternion.identity);
		}
	}
}
