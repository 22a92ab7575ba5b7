/*
 * Keeps the star counts: a total raised by AddStarToTotal, which each StarSetup sends at Start,
 * plus separate counts of yellow and purple stars collected. collectedStars returns their sum and
 * ignores any assignment.
 */
using UnityEngine;

public class StarManager : MonoBehaviour {

	private int m_collectedYellowStars;
	public int collectedYellowStars {
		set {m_collectedYellowStars = value;}	
		get {return m_collectedYellowStars;}
	}
	
	
	private int m_collectedPurpleStars;
	public int collectedPurpleStars {
		set {m_collectedPurpleStars = value;}	
		get {return m_collectedPurpleStars;}
	}
	
	
	public int collectedStars {
		get {return m_collectedYellowStars + m_collectedPurpleStars;}
		set {}
	}
	
	private int m_totalStars;
	public int totalStars {
		set {m_totalStars = value;}	
		get {return m_totalStars;}
	}
	
	public void AddStarToTotal(){
		m_totalStars++;
	}

	public void StarYellowCollected(){
		m_collectedYellowStars++;
	}

	public void StarPurpleCollected(){
		m_collectedPurpleStars++;
	}
}
