/*
 * Lets a tank request a path between two points from the shared Pathfinder2D queue and keep the
 * result. QueuePath bundles one request with the callback that receives the points. FindPath
 * queues a request whose callback is SetList, which stores the path and raises pathCreated.
 */
using UnityEngine;
using System.Collections.Generic;

//this class is used to do the pathFinding on the tanks 
	
	public class QueuePath{
		//this class is used to store data about the start position,end position and the reference to where pathfinding data needs to be set
		//it is usefull to store all the data about path finding request in this single class
		public Vector2 startPos,endPos;
		/// <summary>
		/// Called with the found points once the queued request is processed.
		/// </summary>
		public System.Action<List<Vector2>> storeRef;
		//startPosition - position of the pathfinding start point
		//endPosition - position of the path finding end point
		//theRefMethod - the reference to the store path method(Action called asynchronously)
		public QueuePath(Vector2 sPos, Vector2 ePos, System.Action<List<Vector2>> theRefMethod){
			startPos=sPos;
			endPos=ePos;
			storeRef=theRefMethod;
		
		}
	}

public class Pathfinding2D : MonoBehaviour {
	//the founded path
	public bool pathCreated;
	public List<Vector2> Path;
	//method for setting the path list
	//path = reference for the founded path list
	protected virtual void SetList(List<Vector2> path){
		// A null result leaves the previous Path and pathCreated untouched.
		if(path==null)
			return;
		Path.Clear();
		Path=path;
		// Indexes the first and last entries, so the result must hold at least one point.
		Path[0]=new Vector2(Path[0].x,Path[0].y);
		Path[Path.Count-1]=new Vector2(Path[Path.Count-1].x,Path[Path.Count-1].y);
		// Only ever set to true here, so it stays true after the first delivered path.
		pathCreated=true;
	}
	
	//public methods 
	//PURPOSE:do the pathfinding with the specified start position and end position
	//PARAMETERS:startPosition - starting position of the path
	//endPosition - the ending position of the path
	public void FindPath(Vector2 startPosition, Vector2 endPosition){
		// Returns at once; Path is filled later through the SetList callback.
		Pathfinder2D.Instance.InsertInQueue(startPosition,endPosition,SetList);
	}
	
}
