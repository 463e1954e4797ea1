/*
 * Keeps state shared across scenes in static fields: the sound flag, current and best score, and
 * the pipe indexes that GameController compares to award points. Sound and best score persist
 * through PlayerPrefs.
 */
using UnityEngine;

[System.Serializable]
public class Params {
	private static string BEST_KEY = "com.zaldano.mrjump.best";

	private static string SOUND_KEY = "com.zaldano.mrjump.sound";
	
	public static bool sound = true;
	
	
	public static int score;
	
	public static int best;
		
	public static int prePipeIndex;
	public static int currentPipeIndex;
	
	public static void play(AudioSource audio) {
		if(sound) {
			audio.Play();
		}
	}
	
	public static void resetParams() {
		score = 0;
		prePipeIndex = 0;
		currentPipeIndex = 0;
	}
	
	public static void saveSoundSettings() {
		// Stored as 1 or 0. On reading, a missing key counts as on, and any stored value other
		// than 1 reads as off.
		int soundValue = sound ? 1 : 0;
		PlayerPrefs.SetInt(SOUND_KEY, soundValue);
	}
	
	public static void getSoundSettings() {
		int soundValue = 1;
		if(PlayerPrefs.HasKey(SOUND_KEY)) {
			soundValue = PlayerPrefs.GetInt(SOUND_KEY);
		}
		sound = soundValue == 1;
	}
	
	public static void saveBestScore() {
		PlayerPrefs.SetInt(BEST_KEY, best);
	}
	
	public static void getBestScore() {
		best = 0;
		if(PlayerPrefs.HasKey(BEST_KEY)) {
			best = PlayerPrefs.GetInt(BEST_KEY);
		}
	}
}
