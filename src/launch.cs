/*
 * Calls Partytrack.start once on Start; Update does nothing.
 */
using UnityEngine;

public class launch : MonoBehaviour
{
	public launch ()
	{
	}

	void Start() {
		Partytrack.start(1, "sample");
	}
	
	void Update()
	{
	}
}
