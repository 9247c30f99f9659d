/*
 * Represents one map island as a node in a travel graph, with its name, index, optional island
 * object, dragon and scripted flags and an optional structure; connect keeps the neighbor lists
 * symmetric.
 */
using UnityEngine;
using System.Collections.Generic;

public class Location {
	
	public enum Scripted { NONE, TUTORIAL, EXPANSION_TRIGGER }
	
	public string name;
	public int index;
	public GameObject mapIsland;
	public bool isDragon;
	public Scripted scripted;
	public StructureDef structure;

	public List<Location> neighbors = new List<Location>();  // All locations that you can travel to from here
	
	public Location(string name) {
		this.name = name;
	}

	public bool isScripted () {
		return scripted != Scripted.NONE;
	}
		
	/// <summary>
	/// Adds each location to the other's neighbor list only if it is not already there, so repeated
	/// calls still leave one link each way.
	/// </summary>
	public static void connect(Location loc1, Location loc2) {
		bool already_connected = false;
		foreach (Location loc in loc1.neighbors) {
			if (loc == loc2) {
				already_connected = true;
			}
		}
		if (!already_connected) {
			loc1.neighbors.Add(loc2);
		}
		
		already_connected = false;
		foreach (Location loc in loc2.neighbors) {
			if (loc == loc1) {
				already_connected = true;
			}
		}
		if (!already_connected) {
			loc2.neighbors.Add(loc1);
		}
	}
	

}
