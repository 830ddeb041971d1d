/*
 * Deletes a wall polygon once it loses its beams or overlaps other parts. While not playing, each
 * frame checks that every edge's beam still has a sphere at both ends; if one is missing, the wall
 * is removed and a popup is shown. Kinematic collisions remove it, or the older of two walls.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Wall : MonoBehaviour
{
	Collision collision;
	public Vector3[] corners;
	[NonSerialized]
	public float BuildTime;
	bool fail;
	
	//used to connect adjacents walls
	List<GameObject> adjacents = new List<GameObject>();
	internal List<GameObject> Adjacents {
		get {
			return this.adjacents;
		}
	}

	void Start ()
	{
		// The start time lets two colliding walls decide which one was built later.
		this.BuildTime = Time.time;
	}

	bool refresh = false;
	bool playing;

	void Update ()
	{
		//checks while not playing if its edges are still attached to beams
		if (!refresh && !playing) {
			SelfRefresh ();
		}
		// Stored after the check, so each frame tests the previous frame's play state.
		this.playing = BuildHelper.playing;
	}

	void SelfRefresh ()
	{
		this.refresh = true;
		bool deleted = false;
		for (int i = 0; i<corners.Length; i++) {
			// Wrapping closes the polygon: with three corners the edges are 0-1, 1-2 and 2-0.
			int k = (i + 1) % corners.Length;
			GameObject beam = BuildHelper.Instance ().ObjectFromTo (corners [i], corners [k]);
			Vector3[] ends = BuildHelper.Instance ().EndsOfNestedObject (beam);
			for (int j = 0; j<2; j++) {
				// Keeps deletion and the popup to one per check, however many ends fail.
				if (!deleted) {
					try {
						BuildHelper.Instance ().SphereAtPosition (ends [j]);
					} catch {
						BuildHelper.Instance ().DeleteWall (this.gameObject);
						deleted = true;
						PopUpGestion.MissingBeam ();
					}
				}
			}
		}
		this.refresh = false;
	}

	//a kinematic wall removes itself when hitting a joint, beam or cable, and removes an older wall it hits
	void OnCollisionEnter (Collision col)
	{
		if(this.gameObject.GetComponent<Rigidbody> ().isKinematic){
			if (col.gameObject.tag.Equals ("Joint")) {
				BuildHelper.Instance ().DeleteWall (this.gameObject);
			} else if (col.gameObject.tag.Equals ("Beam")) {
				BuildHelper.Instance ().DeleteWall (this.gameObject);
			} else if (col.gameObject.tag.Equals ("Cable")) {
				BuildHelper.Instance ().DeleteWall (this.gameObject);
			} else if (col.gameObject.tag.Equals ("Wall")) {
				Wall other = col.gameObject.GetComponent<Wall> ();
				// Equal build times delete neither wall.
				if (this.BuildTime > other.BuildTime) {
					BuildHelper.Instance ().DeleteWall (col.gameObject);
				}
			}
		}
	}
}
