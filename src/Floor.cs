using UnityEngine;
using System.Collections.Generic;
using TabTale;

// one storey of the tower: a path of waypoints the agents walk, and the combos it can give
public class Floor : Atom
{
	public enum Kind
	{
		NONE,
		GROUND,
		STANDARD_STONE,
		ROOF,
		SACK_TRAP,
		ROLLING_FIREBALL,
		Castle,
		SACRIFICIAL,
		SEDUCER_TRAP,
	}

	public Kind kind;
	public int level = 1;
	// height above the floor below; PositiveInfinity: Tower.FLOOR_OFFSET
	public float offset = float.PositiveInfinity;

	[HideInInspector]
	public Transform mytransform;
	// in walking order, upwards
	public List<Waypoint> waypoints = new List<Waypoint>();
	[HideInInspector]
	public List<FloorComboDescription> comboDescriptions = new List<FloorComboDescription>();
	// the ally a guard or sacrificial floor brings
	[HideInInspector]
	public Character joinedAlly;

	// the agents walking on this floor
	[HideInInspector]
	public List<Agent> agents = new List<Agent>();

	void Awake()
	{
		mytransform = transform;
		for (int i = 0; i < waypoints.Count; i++)
		{
			waypoints[i].myFloor = this;
			waypoints[i].prev = i > 0 ? waypoints[i - 1] : null;
			waypoints[i].next = i < waypoints.Count - 1 ? waypoints[i + 1] : null;
		}

		// the combos named after this kind of floor, at its level
		comboDescriptions = new List<FloorComboDescription>();
		ListConfigData<FloorCombo> combos;
		if (Sheets.floorCombos.TryGetValue(kind.ToString(), out combos))
		{
			foreach (FloorCombo combo in combos)
			{
				if (combo.level == level)
				{
					FloorComboDescription description = new FloorComboDescription();
					description.combo = combo;
					description.myFloor = this;
					comboDescriptions.Add(description);
				}
			}
		}
	}

	public void CheckIn(Agent agent)
	{
		if (!agents.Contains(agent))
			agents.Add(agent);
	}

	public void CheckOut(Agent agent)
	{
		agents.Remove(agent);
	}

	public Waypoint GetStartWaypoint()
	{
		return waypoints[0];
	}

	// the lowest waypoint above the ground
	public Waypoint GetLowerWalkLimitWayPoint()
	{
		foreach (Waypoint waypoint in waypoints)
		{
			if (waypoint.order >= 0)
				return waypoint;
		}
		return waypoints[0];
	}

	// the path goes on from this floor's last waypoint to the next floor's first
	public void ConnectTo(Floor floor)
	{
		Waypoint last = waypoints[waypoints.Count - 1];
		last.next = floor.waypoints[0];
		floor.waypoints[0].prev = last;
	}

	// once placed in the tower, the floor's agents appear
	public virtual void ActivateAll()
	{
		foreach (Agent agent in GetComponentsInChildren<Agent>())
		{
			agent.Receive(Message.APPEAR, this);
		}
	}

	// the agents on the floor lose it until they are placed again
	public void WillBeDestroyed()
	{
		foreach (Agent agent in agents)
		{
			agent.driver.state.currentFloor = null;
		}
		agents.Clear();
	}

	public override object Receive(Message message, Atom sender, params object[] args)
	{
		if (message == Message.CLOSE)
		{
			gameObject.SetActive(false);
		}
		else if (message == Message.PLAY_AMINATION)
		{
			if (animation != null)
				animation.Play((string)args[1]);
		}
		return null;
	}
}
