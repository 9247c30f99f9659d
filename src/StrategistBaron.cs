/*
 * Baron AI built on Strategist. surveySituation fills the location lists, findAvailableActions
 * resets the scent map and lists moves from the baron's own location, and evaluateAvailableActions
 * then spreads scent one pass per call, returning false until it can score. The scent fields carry
 * over between calls, so findAvailableActions must run before each new evaluation round.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class StrategistBaron : Strategist
{
	public bool aggressive = true;

	private bool scentReachedTheBaron = false;
	private int numScentedInLastPass = 0;
	private bool scentStillPropagates = true;
	private bool scentDataInitialized = false;

	public List<int> scents = new List<int>();
	public List<Strategist.ID> enemiesOnBorders = new List<Strategist.ID>();


	public StrategistBaron(Strategist.ID baronID) : base(baronID)
	{
	}


	/// <summary>
	/// Unlike the base survey, the baron's own locations are accessible too, and any location
	/// bordering one of them is accessible whatever its owner.
	/// </summary>
	public override void surveySituation(StrategyWorldState worldState)
	{
		accessible.Clear();
		enemys.Clear();
		mine.Clear();
		underAttack.Clear();
		enemiesOnBorders.Clear();

		for (int i = 0; i < HQ.strategy.locations.Count; i++)
		{
			Location candidate = HQ.strategy.locations[i];
			Strategist.ID owner = worldState.getOwner(candidate);

			if (owner == me)
			{
				mine.Add(candidate);
				accessible.Add(candidate);

				if ( worldState.isUnderAttack(candidate) )
				{
					underAttack.Add(candidate);
				}
			}
			else
			{
				foreach (Location neighbour in candidate.neighbors)
				{
					Strategist.ID ownerOfNeighbour = worldState.getOwner(neighbour);

					if (worldState.getOwner(neighbour) == me)
					{
						accessible.Add(candidate);

						if (isOpponent(owner))
						{
							enemys.Add(candidate);

							if (!enemiesOnBorders.Contains(owner))
							{
								enemiesOnBorders.Add(owner);
							}
						}

						break;
					}
				}

			}
		}
	}


	public override void findAvailableActions(StrategyWorldState worldState)
	{
		scentStillPropagates = true;
		scentReachedTheBaron = false;
		numScentedInLastPass = 0;

		scents.Clear();

		for (int i = 0; i < HQ.strategy.locations.Count; i++)
		{
			// Holds one entry per Location.index: -1 is outside the accessible area and 0 is
			// accessible but not yet scented.
			scents.Add(-1);
		}

		foreach(Location loc in accessible)
		{
			scents[loc.index] = 0;
		}

		availableActions.Clear();

		Location  baronLocation = HQ.strategy.getBaronLocation(worldState, me);

		// Only neighbours of the baron's own location become actions: an undead baron may attack
		// player-owned ones, and any baron may move into its own.
		foreach (Location candidate in baronLocation.neighbors)
		{
			Strategist.ID owner = worldState.getOwner(candidate);

			if (candidate.isScripted() && !isOpponent(owner))
			{
				continue;
			}

			StrategistAction action = null;

			if (worldState.baronStates[(int)me].undead && owner == Strategist.ID.PLAYER)
			{
				action = new StrategistAction(me, StrategistAction.Kind.ATTACK, candidate);
			}
			else if (owner == me)
			{
				action = new StrategistAction(me, StrategistAction.Kind.MOVE, candidate);
			}

			if (action != null)
			{
				availableActions.Add(action);
			}

		}
	}



	public override bool evaluateAvailableActions(StrategyWorldState worldState)
	{
		// Returning true with nothing scored makes chooseBestActionSoFar return null, so the baron
		// does not act.
		if (worldState.isFighting(me) || worldState.baronStates[(int)me].justArrived || worldState.baronStates[(int)me].justFinishedAnAttack || accessible.Count == 0)
		{
			scoredActions.Clear();
			return (true);
		}

		// A living baron, or an undead one whose scent has stopped spreading, gives every action a
		// score of 0, so the pick is random among all of them.
		if (!worldState.baronStates[(int)me].undead || !scentStillPropagates)
		{
			scoredActions.Clear();

			foreach (StrategistAction action in availableActions)
			{
				ActionScore actionScore = new ActionScore(0.0f, action);

				scoredActions.Add(actionScore);
			}

			return (true);
		}

		if (scentStillPropagates && !scentReachedTheBaron)
		{
			List<int> previousPassScent = new List<int>();

			int numScented = 0;

			// Entries of -1 are counted too, but they never change, so the total grows only when
			// an accessible location gets scented.
			for (int i = 0; i < scents.Count; i++)
			{
				int scent = scents[i];

				previousPassScent.Add(scent);

				if (scent != 0)
				{
					numScented++;
				}
			}


			foreach (Location loc in accessible)
			{
				if (isScentSource(worldState, loc))
				{
					// A source gains 1 each pass, while any other location takes its largest
					// positive neighbour value from the last pass. Example: source S next to A
					// next to the baron at B gives S=1; then S=2, A=1; then S=3, A=2, B=1, which
					// reaches the baron.
					scents[loc.index] = previousPassScent[loc.index] + 1;

					continue;
				}

				foreach (Location nloc in loc.neighbors)
				{
					int nscent = previousPassScent[nloc.index];

					if (nscent == -1)
					{
						continue;
					}

					if (nscent > 0)
					{
						if (nscent > scents[loc.index] || scents[loc.index] == 0)
						{
							if (scents[loc.index] == 0)
							{
								numScented++;
							}

							scents[loc.index] = nscent;
						}
					}
				}
			}

			if(scents[worldState.baronStates[(int)me].locationIndex] > 0)
			{
				scentReachedTheBaron = true;
			}
			else if (numScented == numScentedInLastPass)
			{
				// If no new location was scented since the last pass, spreading stops and the next
				// call scores all actions 0.
				scentStillPropagates = false;
			} 
			else
			{
				numScentedInLastPass = numScented;
			}

			return false;
		} 
		else if (scentReachedTheBaron)
		{
			scoredActions.Clear();

			foreach (StrategistAction action in availableActions)
			{
				StrategyWorldState hipoteticalState = applyAction(action, worldState);

				// calculateUtility reads the scent at the baron's location in the hypothetical
				// state, which applyAction has set to the target, so higher scent wins.
				float score = calculateUtility(hipoteticalState);

				ActionScore actionScore = new ActionScore(score, action);

				scoredActions.Add(actionScore);
			}

			return true;
		}

		return false;
	}


	protected bool isScentSource(StrategyWorldState worldState, Location loc)
	{
		Strategist.ID lastTrespasser = worldState.baronStates[(int)me].lastTrespasser;

		// While any own location is under attack, only those attacked locations give off scent;
		// otherwise every player-owned location does.
		if (underAttack.Count > 0)
		{
			if (worldState.getOwner(loc) == me && worldState.isUnderAttack(loc))
			{
				return (true);
			}

			return false;
		}
		else if (underAttack.Count == 0 && worldState.getOwner(loc) == Strategist.ID.PLAYER)
		{
			return (true);
		}

		return (false);
	}



	protected override float calculateUtility(StrategyWorldState worldState)
	{
		int score = scents[worldState.baronStates[(int)me].locationIndex];
		return (score);
	}
}
