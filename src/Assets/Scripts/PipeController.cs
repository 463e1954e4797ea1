using UnityEngine;

public class PipeController : MonoBehaviour {
	
	private int index;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// The pipe's slot in GameController's pipe array, read back when the player lands on it.
	/// </summary>
	public void setIndex(int i) {
		index = i;
	}
	
	public int getIndex() {
		return index;
	}
}
