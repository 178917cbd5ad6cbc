using UnityEngine;

/// <summary>
/// Marks one checkpoint of the track. The checkpoints are named Checkpoint1, Checkpoint2, ... in
/// driving order; CarTracker finds the next one by that name.
/// </summary>
public class Checkpoint : MonoBehaviour
{
}
