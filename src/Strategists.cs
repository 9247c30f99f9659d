/*
 * Generic turn planner for map strategists. surveySituation sorts locations into own, enemy,
 * under-attack and accessible lists, and findAvailableActions turns accessible locations into MOVE
 * or ATTACK actions. evaluateAvailableActions scores each action on a world state built by
 * applyAction, and chooseBestActionSoFar picks among the top scores. Each step reads the lists the
 * step before it filled, so they run in that order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StrategistAction
{
	public Strategist.ID strategistID;

	public enum Kind {MOVE, ATTACK, SPAWN_BARON, CLAIM};

	public Kind kind;
	public Location targetLocation;

	public StrategistAction(Strategist.ID strategistID, Kind kind, Location targetLocation)
	{
		this.strategistID = strategistID;
		this.kind = kind;
		this.targetLocation = targetLocation;
	}
}


public class ActionScore
{
	public float score;
	public StrategistAction action;

	public ActionScore(float score, StrategistAction action)
	{
		this.score = score;
		this.action = action;
	}
}


public class Strategist
{
	/// <summary>
	/// Barons take the values 0 to 5, so (int)me indexes baronStates directly, while PLAYER,
	/// NEUTRAL and UNDEFINED are negative.
	/// </summary>
	public enum ID {UNDEFINED = -3, PLAYER = -2, NEUTRAL = -1, BARON_0, BARON_1, BARON_2, BARON_3, BARON_4, BARON_5, TWO_BARONS};

	public enum Turn {PLAYER, BARONS};

	protected ID me;

	public List<Location> accessible = new List<Location>();
	public List<Location> enemys = new List<Location>();
	public List<Location> mine = new List<Location>();
	public List<Location> underAttack = new List<Location>();
	public List<StrategistAction> availableActions = new List<StrategistAction>();

	public List<ActionScore> scoredActions = new List<ActionScore>();


	public Strategist(ID whoAmI)
	{
		me = whoAmI;
	}


	public bool isOpponent(ID who)
	{
		// Every other ID, including PLAYER, UNDEFINED, TWO_BARONS and the other barons, counts as
		// an opponent.
		if (who == me || who == ID.NEUTRAL)
		{
			return false;
		}

		return true;
	}


	public virtual void surveySituation(StrategyWorldState worldState)
	{
		accessible.Clear();
		enemys.Clear();
		mine.Clear();
		underAttack.Clear();

		for (int i = 0; i < HQ.strategy.locations.Count; i++)
		{
			Location candidate = HQ.strategy.locations[i];
			Strategist.ID owner = worldState.getOwner(candidate);

			if (owner == me)
			{
				mine.Add(candidate);

				if ( worldState.isUnderAttack(candidate) )
				{
					underAttack.Add(candidate);
				}
			}
			else if (isOpponent(owner))
			{
				enemys.Add(candidate);
			}

			// Here accessible holds only non-owned locations that border one of ours; own
			// locations are never added.
			if (owner == ID.NEUTRAL || isOpponent(owner))
			{
				foreach (Location neighbour in candidate.neighbors)
				{
					Strategist.ID ownerOfNeighbour = worldState.getOwner(neighbour);

					if(ownerOfNeighbour == me)
					{
						accessible.Add(candidate);
						break;
					}
				}
			}
		}
	}


	public virtual void findAvailableActions(StrategyWorldState worldState)
	{
		availableActions.Clear();

		foreach (Location candidate in accessible)
		{
			if(candidate.isScripted() && !isOpponent(worldState.getOwner(candidate)))
			{
				continue;
			}
			
			// A location already under attack gets no new action.
			if (worldState.isUnderAttack(candidate))
			{
				continue;
			}

			StrategistAction action;
			
			if (isOpponent(worldState.getOwner(candidate)))
			{
				action = new StrategistAction(me, StrategistAction.Kind.ATTACK, candidate);
			}
			else
			{
				action = new StrategistAction(me, StrategistAction.Kind.MOVE, candidate);
			}

			availableActions.Add(action);
		}
	}




	public virtual bool evaluateAvailableActions(StrategyWorldState worldState)
	{
		scoredActions.Clear();

		foreach (StrategistAction action in availableActions)
		{
			StrategyWorldState hipoteticalState = applyAction(action, worldState);

			float score = calculateUtility(hipoteticalState);

			ActionScore actionScore = new ActionScore(score, action);

			scoredActions.Add(actionScore);
		}

		if (scoredActions.Count == 0)
		{
			Debug.Log("NO AVAILABLE MOVES");	
		}

		return true;
	}



	/// <summary>
	/// Each own location scores +1, and each opponent location -1, or +10 when under attack. Each
	/// own neighbour of an enemy location adds 0.5, and of a neutral one 0.25; for example, a
	/// neutral location bordered by three own locations adds 0.75.
	/// </summary>
	protected virtual float calculateUtility(StrategyWorldState worldState)
	{
		float score = 0.0f;

		for (int i = 0; i < worldState.getNumLocations(); i++)
		{
			Location candidate = HQ.strategy.locations[i];

			ID owner = worldState.getOwner(candidate);

			if (owner == me)
			{
				score += 1.0f;
			}
			else if (owner == ID.NEUTRAL || isOpponent(owner))
			{
				if (isOpponent(owner))
				{
					if ( worldState.isUnderAttack(candidate) )
					{
						score += 10.0f;
					}
					else
					{
						score -= 1.0f;
					}
				}

				foreach (Location neighbour in candidate.neighbors)
				{
					ID ownerOfNeighbour = worldState.getOwner(neighbour);
				
					if (ownerOfNeighbour == me)
					{
						if (isOpponent(owner)) 
						{
							score += 0.5f;
						} 
						else if (owner == ID.NEUTRAL)
						{
							score += 0.25f;
						}
					}
				}
			}
		}

		return (score);
	}



	public int compare(ActionScore a1, ActionScore a2)
	{
		return a1.score.CompareTo(a2.score);
	}


	public StrategistAction chooseBestActionSoFar()
	{
		// With nothing scored there is no best action, so null is returned.
		if (scoredActions.Count == 0)
		{
			return (null);
		}

		// Sorts scoredActions in place, highest score first, and then collects every action whose
		// score exactly equals the top one.
		scoredActions.Sort(delegate(ActionScore a1, ActionScore a2) { return a2.score.CompareTo(a1.score); } );

		List<ActionScore> tiedUpTopScores = new List<ActionScore>();
		tiedUpTopScores.Add (scoredActions[0]);

		for (int i = 1; i < scoredActions.Count; i++)
		{
			if (scoredActions[i].score != tiedUpTopScores[0].score)
			{
				break;
			}

			tiedUpTopScores.Add(scoredActions[i]);
		}

		// Random.Range with ints excludes the upper bound, so each tied action is equally likely;
		// with scores 3, 3 and 1, one of the two 3s is picked.
		int chosen = UnityEngine.Random.Range(0, tiedUpTopScores.Count);

		return (tiedUpTopScores[chosen].action);
	}



	public StrategyWorldState applyAction(StrategistAction action, StrategyWorldState currentWorldState)
	{
		// Builds the outcome in a new StrategyWorldState constructed from the current one.
		StrategyWorldState newWorldState = new StrategyWorldState(currentWorldState);

		if (action.kind == StrategistAction.Kind.ATTACK)
		{
			BaronState attackingBaronState = newWorldState.baronStates[(int)me];
			// The origin is read from locationIndex before placeAt runs, so it records where the
			// attack started.
			attackingBaronState.attackingFromLocationIndex = attackingBaronState.locationIndex;
		}

		newWorldState.placeAt(me, action.targetLocation);

		if (action.kind == StrategistAction.Kind.ATTACK)
		{
			newWorldState.startAttack(me, action.targetLocation.index);
		}
		else if (action.kind == StrategistAction.Kind.MOVE && newWorldState.getOwner(action.targetLocation) != me)
		{
			newWorldState.setOwner(action.targetLocation.index, me);
			newWorldState.finishAttack(action.targetLocation);
		}

		return (newWorldState);
	}
}
