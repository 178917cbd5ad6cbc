using UnityEngine;
using System;

/// <summary>
/// Follows one car round the checkpoints while its race runs: the next checkpoint, the laps, the
/// finish and the wrong-way flag. RaceManager ranks the cars with CompareTo and writes
/// currentPosition.
/// </summary>
public class CarTracker : MonoBehaviour, IComparable<CarTracker>
{
	public Checkpoint currentWaypoint;
	public RaceState state;
	public int currentPosition;
	public int lapsCompleted;
	public bool WrongWay;
	// A car this near to currentWaypoint has passed it.
	public float checkpointRadius = 8;

	void Update ()
	{
		// Counting goes on after FINISHED, so earlier finishers stay ahead.
		if (state != RaceState.RACING && state != RaceState.FINISHED)
			return;

		Vector3 ahead = currentWaypoint.transform.position - transform.position;
		WrongWay = Vector3.Dot(transform.forward, ahead) < 0;
		if (ahead.magnitude > checkpointRadius)
			return;

		GameObject next = GameObject.Find("Checkpoint" + (NextNumber() + 1));
		if (next == null)
		{
			// The last checkpoint closes the lap.
			next = GameObject.Find("Checkpoint1");
			lapsCompleted++;
			if (lapsCompleted == RaceManager.instance.raceLaps)
			{
				state = RaceState.FINISHED;
				// RaceManager's KnockOut race ends on an opponent's finish.
				if (gameObject != RaceManager.instance.CurrentPlayer && string.IsNullOrEmpty(RaceManager.instance.winner))
				{
					RaceManager.instance.winner = "AI";
				}
			}
		}
		currentWaypoint = next.GetComponent<Checkpoint>();
	}

	// The number in the name of currentWaypoint: heading for Checkpoint3, a car has passed two in this lap.
	int NextNumber ()
	{
		return int.Parse(currentWaypoint.name.Substring("Checkpoint".Length));
	}

	/// <summary>
	/// Race order: more laps first, then more checkpoints passed in the lap, then nearer to
	/// currentWaypoint.
	/// </summary>
	public int CompareTo (CarTracker other)
	{
		if (lapsCompleted != other.lapsCompleted)
			return other.lapsCompleted.CompareTo(lapsCompleted);
		int next = NextNumber(), otherNext = other.NextNumber();
		if (next != otherNext)
			return otherNext.CompareTo(next);
		return DistanceToWaypoint().CompareTo(other.DistanceToWaypoint());
	}

	float DistanceToWaypoint ()
	{
		return Vector3.Distance(transform.position, currentWaypoint.transform.position);
	}

	public string FormatTime (float time)
	{
		return RaceManager.instance.FormatTime(time);
	}
}
