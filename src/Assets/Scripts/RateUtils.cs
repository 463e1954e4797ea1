/*
 * Opens fixed store links through Application.OpenURL: one to rate this game and one to list the
 * publisher's other games.
 */
using UnityEngine;
using System;

[System.Serializable]
public class RateUtils {
 	
	private const string OtherGamesUrl = "market://search?q=pub:Example%20Studio";
	private const string RateUrl = "market://details?id=com.zaldano.mrjump";
    
	public static void Rate() {
		Application.OpenURL(RateUrl);
	}
	
	public static void OtherGames() {
		Application.OpenURL(OtherGamesUrl);
	}
}
