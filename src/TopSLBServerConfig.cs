/*
 * Holds a settable host and port pair with no checks.
 */
using UnityEngine;

public class TopSLBServerConfig {
	public string topSLBHost {
		get;
		set;
	}

	public int topSLBPort {
		get;
		set;
	}
}
