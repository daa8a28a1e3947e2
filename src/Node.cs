using System.Collections.Generic;
using Priority_Queue;

/// <summary>
/// A path-finding node. distance and prev are filled by Graph.Dijkstra; a disabled node is never
/// entered, and addCost is added when leaving it.
/// </summary>
public class Node : FastPriorityQueueNode
{
    public int distance;
    public Node prev;
    public bool enabled = true;
    public int addCost;
    public string name;

    private List<Edge> edges = new List<Edge>();

    public Node(string name)
    {
        this.name = name;
    }

    public void AddEdge(Edge edge)
    {
        edges.Add(edge);
    }

    public List<Edge> GetEdges()
    {
        return edges;
    }
}
