/*
 * Runs Dijkstra's shortest paths over the node list and writes distance and prev onto each Node,
 * so callers read the results from the nodes themselves.
 */
using UnityEngine;
using System.Collections.Generic;

public class Graph {
	public List<Node> nodes;
	FastPriorityQueue<Node> priorityQueue;
	
	public Graph(List<Node> nodes){
		this.nodes = nodes;
		priorityQueue = new FastPriorityQueue<Node> (nodes.Count);
	}

	public void Dijkstra(Node source){
		priorityQueue.Clear();
		source.distance = 0;

		for (int i=0; i<nodes.Count; i++) {
			Node node = nodes[i];
			if(node != source){
				node.distance = int.MaxValue;
				node.prev = null;
			}
			// Disabled nodes are never queued, and edges into them are skipped below, so they keep
			// int.MaxValue.
			if(node.enabled){
				priorityQueue.Enqueue(node, node.distance);
			}
		}

		while (priorityQueue.Count>0) {
			Node node = priorityQueue.Dequeue();
			List<Edge> edges = node.GetEdges();
			for (int i=0; i<edges.Count; i++) {
				Edge edge = edges[i];

				Node otherNode = edge.GetNodeA();
				if(otherNode == node){
					otherNode = edge.GetNodeB();
				}
				//if not enabled, continue
				if(!otherNode.enabled){
					continue;
				}

				// Leaving a node costs its addCost on top of each outgoing edge's length.
				int dist = node.distance + edge.length + node.addCost;

				// overflow fix
				if(node.distance == int.MaxValue && dist<0){
					dist = int.MaxValue;
				}

				if(dist < otherNode.distance){
					otherNode.prev = node;
					priorityQueue.UpdatePriority(otherNode,dist);
					otherNode.distance = dist;
				}
			}
		}
	}
}
