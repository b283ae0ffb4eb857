using UnityEngine;

/// <summary>
/// Holder of the scene's models, assigned to GameManager in the scene.
/// </summary>
public class AllModels : MonoBehaviour
{
}
