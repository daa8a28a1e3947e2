using UnityEngine;
using System.Collections.Generic;

public class Collide : MonoBehaviour
{
		public bool stopOnCollision = false;
		public Moveable moveable;
	
		// Use this for initialization
		void Start ()
		{
		
		}
	
		// Update is called once per frame
		void Update ()
		{
				// Stops the moveable when stopOnCollision is set and it touched at least one tile
				// this frame; which tile it was does not matter.
				List<Tile> tileList = moveable.CollidedWithList;
				for (int i = 0; i < tileList.Count; i++)
				{
						Tile tile = tileList[i];
						if (stopOnCollision) 
						{
								moveable.MovementState = Movement.Stopped;
						}
				}
		}
}
