using UnityEngine;

/// <summary>
/// An object a list reports to, set in the scene.
/// </summary>
public class CustomListener : MonoBehaviour
{
}
