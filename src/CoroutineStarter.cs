/*
 * Lets code that is not a MonoBehaviour run coroutines by starting them on one shared host
 * component created on demand.
 */
using System.Collections;
using UnityEngine;

public class CoroutineStarter : MonoBehaviour
{
	private static CoroutineStarter instance;
	public static CoroutineStarter Instance
	{
		get
		{
			// Unity's null check is also true for a destroyed host, so a new host is made in that
			// case.
			if (instance == null)
				instance = new GameObject ("CoroutineStarter").AddComponent<CoroutineStarter>();
			return instance;
		}
	}

	public static Coroutine LaunchCoroutine(IEnumerator routine)
	{
		return Instance.StartCoroutine(routine);
	}
}
