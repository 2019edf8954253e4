using UnityEngine;

/// <summary>
/// this class is attached to a panel if it has an event that only lives within that specific panel
/// </summary>
public class PanelEvent : MonoBehaviour
{
}
