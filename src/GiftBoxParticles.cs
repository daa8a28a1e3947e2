/*
 * Unity component whose constructor, Start and Update all have empty bodies.
 */
using UnityEngine;

public class GiftBoxParticles : MonoBehaviour {
	public GiftBoxParticles () {}
	
	void Start () {
	
	}
	
	void Update () {
	
	}
}
