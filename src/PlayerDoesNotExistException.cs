/*
 * Exception whose message reports that a player does not exist.
 */
using UnityEngine;
using System;

public class PlayerDoesNotExistException : Exception {
	public PlayerDoesNotExistException () : base ("Player does not exist") {
	
	}
}
