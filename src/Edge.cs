/*
 * Links two nodes with an integer length and an enabled flag, and registers itself with both ends
 * when it is built.
 */
using UnityEngine;

public class Edge {

	Node a;
	Node b;
	public int length;
	public bool enabled;

	string name;

	public string Name{
		get{return name;}
	}

	public Edge (Node a, Node b, int length = 0){
		this.a = a;
		this.b = b;
		this.length = length;
		this.enabled = true;
		a.AddEdge (this);
		b.AddEdge (this);
		this.name = "Edge_" + a.name + "_" + b.name;
	}

	/// <summary>
	/// Returns A for any node other than A, including a node that is not on this edge.
	/// </summary>
	public Node GetOtherNode(Node a){
		if (a != GetNodeA())
			return GetNodeA();
		return GetNodeB();
	}
	public Node GetNodeA(){
		return this.a;
	}
	public Node GetNodeB(){
		return this.b;
	}
}
