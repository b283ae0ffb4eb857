// Stands in for the Bezier curve asset (outside code) that the LittleBear walks: its control
// points are its child transforms' local positions.
using UnityEngine;

public class BezierCurve : MonoBehaviour
{
    /// <summary>The point at t (0..1) on the curve, by de Casteljau's construction.</summary>
    public Vector3 GetPointAt(float t)
    {
        var points = new Vector3[transform.childCount];
        for (int i = 0; i < points.Length; i++) points[i] = transform.GetChild(i).localPosition;
        for (int n = points.Length - 1; n > 0; n--)
            for (int i = 0; i < n; i++) points[i] = Vector3.Lerp(points[i], points[i + 1], t);
        return points[0];
    }
}
