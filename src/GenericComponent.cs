/*
 * Empty MonoBehaviour base that GameplayManager derives from.
 */
using UnityEngine;

public class GenericComponent : MonoBehaviour
{
	public GenericComponent()
	{
	}
}
