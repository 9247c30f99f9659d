/*
 * Pairs a strategist action with its planned turn, time and announcement text, and sorts such
 * entries by turn.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ScheduledAction
{
	public int turn;
	public DateTime dateTime;
	public StrategistAction action;
	public string announcementText;
	public bool definite = true;

	public ScheduledAction(StrategistAction action, int plannedTurn, DateTime dateTime, string announcementText, bool definite)
	{
		this.action = action;

		this.turn = plannedTurn;
		this.dateTime = dateTime;

		this.announcementText = announcementText;
		this.definite = definite;
	}
}

public class ScheduleSorter : IComparer<ScheduledAction>
{
	public int Compare(ScheduledAction a1, ScheduledAction a2)
	{
		// Only turn is compared, so entries in the same turn tie whatever their dateTime.
		return a1.turn.CompareTo(a2.turn);
	}
}
