/*
 * Holds a polyline of nodes in the object's local space, drawn as a gizmo, and joins another such
 * shape onto it. Merge compares endpoints in the XZ plane and takes the first of four end-to-end
 * pairings that lies close enough. It converts the other shape's nodes through world space into
 * this local space and inserts them so the joined list runs continuously. A shape with unknown
 * nodeOrder takes the other's order and side, inverted when the other's nodes are added reversed.
 * The merged GameObject is destroyed only after a join.
 */
using System.Collections.Generic;
using UnityEngine;

public class PathShape : MonoBehaviour
{
    public enum NodeOrder
    {
        unknown,
        forward,
        reversed
    }

    public List<Vector3> PathNodes = new List<Vector3>();

    public bool leftSpline;

    public NodeOrder nodeOrder;

    public PathShape Corresponding;

    public static float NavMeshMergeDistance = 1f;

    private void OnDrawGizmos()
    {
        Color color = Gizmos.color;
        // Red for a left spline, green otherwise; the prior gizmo color is restored afterwards.
        Gizmos.color = new Color(leftSpline ? 1f : 0f, leftSpline ? 0f : 1f, 0f);
        for (int i = 0; i < PathNodes.Count - 1; i++)
        {
            Gizmos.DrawLine(base.transform.TransformPoint(PathNodes[i]), base.transform.TransformPoint(PathNodes[i + 1]));
        }
        Gizmos.color = color;
    }

    public void Merge(PathShape toMergeWith)
    {
        bool flag = true;
        if (toMergeWith == null)
        {
            Debug.LogWarning("PathShape.Merge aborted: parameter is null.");
            return;
        }
        // Both shapes need at least one node, since endpoints are read by index.
        Vector3 vector = toMergeWith.transform.TransformPoint(toMergeWith.PathNodes[0]);
        Vector3 vector2 = toMergeWith.transform.TransformPoint(toMergeWith.PathNodes[toMergeWith.PathNodes.Count - 1]);
        Vector3 vector3 = base.transform.TransformPoint(PathNodes[0]);
        Vector3 vector4 = base.transform.TransformPoint(PathNodes[PathNodes.Count - 1]);
        // Other start near this end: append in order, e.g. [x,y] with [a,b,c] gives [x,y,a,b,c].
        if (Vector2.Distance(new Vector2(vector.x, vector.z), new Vector2(vector4.x, vector4.z)) < NavMeshMergeDistance)
        {
            if (nodeOrder == NodeOrder.unknown && toMergeWith.nodeOrder != NodeOrder.unknown)
            {
                nodeOrder = toMergeWith.nodeOrder;
                leftSpline = toMergeWith.leftSpline;
            }
            for (int i = 0; i < toMergeWith.PathNodes.Count; i++)
            {
                PathNodes.Add(base.transform.InverseTransformPoint(toMergeWith.transform.TransformPoint(toMergeWith.PathNodes[i])));
            }
        }
        else if (Vector2.Distance(new Vector2(vector2.x, vector2.z), new Vector2(vector3.x, vector3.z)) < 1f)
        {
            if (nodeOrder == NodeOrder.unknown && toMergeWith.nodeOrder != NodeOrder.unknown)
            {
                nodeOrder = toMergeWith.nodeOrder;
                leftSpline = toMergeWith.leftSpline;
            }
            // Other end near this start: inserting last to first at index 0 keeps order, giving
            // [a,b,c,x,y].
            for (int num = toMergeWith.PathNodes.Count - 1; num >= 0; num--)
            {
                PathNodes.Insert(0, base.transform.InverseTransformPoint(toMergeWith.transform.TransformPoint(toMergeWith.PathNodes[num])));
            }
        }
        else if (Vector2.Distance(new Vector2(vector2.x, vector2.z), new Vector2(vector4.x, vector4.z)) < 1f)
        {
            if (nodeOrder == NodeOrder.unknown && toMergeWith.nodeOrder != NodeOrder.unknown)
            {
                nodeOrder = ((toMergeWith.nodeOrder == NodeOrder.forward) ? NodeOrder.reversed : NodeOrder.forward);
                leftSpline = !toMergeWith.leftSpline;
            }
            // Other end near this end: append reversed, giving [x,y,c,b,a].
            for (int num2 = toMergeWith.PathNodes.Count - 1; num2 >= 0; num2--)
            {
                PathNodes.Add(base.transform.InverseTransformPoint(toMergeWith.transform.TransformPoint(toMergeWith.PathNodes[num2])));
            }
        }
        else if (Vector2.Distance(new Vector2(vector.x, vector.z), new Vector2(vector3.x, vector3.z)) < 1f)
        {
            if (nodeOrder == NodeOrder.unknown && toMergeWith.nodeOrder != NodeOrder.unknown)
            {
                nodeOrder = ((toMergeWith.nodeOrder == NodeOrder.forward) ? NodeOrder.reversed : NodeOrder.forward);
                leftSpline = !toMergeWith.leftSpline;
            }
            // Other start near this start: inserting first to last at index 0 reverses the nodes,
            // giving [c,b,a,x,y].
            for (int j = 0; j < toMergeWith.PathNodes.Count; j++)
            {
                PathNodes.Insert(0, base.transform.InverseTransformPoint(toMergeWith.transform.TransformPoint(toMergeWith.PathNodes[j])));
            }
        }
        else
        {
            flag = false;
        }
        if (flag)
        {
            // DestroyImmediate also works outside play mode.
            UnityEngine.Object.DestroyImmediate(toMergeWith.gameObject);
        }
    }
}
