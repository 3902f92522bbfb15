using UnityEngine;

/// <summary>
/// In-game log component that Global adds to its object.
/// </summary>
public class InGameLog : MonoBehaviour
{
}
