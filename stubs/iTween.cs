// Stand-in for iTween: a small working replacement of MoveTo along a path.
using System.Collections;
using System.Linq;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear }

    Vector3[] points;
    float time, done;
    string oncomplete;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable h = new Hashtable();
        for (int i = 0; i < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    /// <summary>Moves along "path" over "time" seconds on a curve through its points, then sends
    /// "oncomplete" to the object. A new move on the object replaces the one under way.</summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        foreach (iTween old in target.components.OfType<iTween>().ToList())
        {
            target.components.Remove(old);
            old.destroyed = true;
        }
        Vector3[] path = (Vector3[])args["path"];
        iTween t = target.AddComponent<iTween>();
        // The ends are extended so that the curve passes through the first and last points.
        t.points = path.Prepend(path[0] + path[0] - path[1]).Append(path[^1] + path[^1] - path[^2]).ToArray();
        t.time = (float)args["time"];
        t.oncomplete = args["oncomplete"] as string;
    }

    void Update()
    {
        done = Mathf.Min(done + Time.deltaTime / time, 1);
        transform.position = PointAt(done);
        if (done < 1) return;
        Destroy(this);
        if (oncomplete != null) gameObject.SendMessage(oncomplete);
    }

    // Catmull-Rom through the points, each section taking an equal share of the time.
    Vector3 PointAt(float t)
    {
        int sections = points.Length - 3, i = System.Math.Min((int)(t * sections), sections - 1);
        float u = t * sections - i;
        Vector3 a = points[i], b = points[i + 1], c = points[i + 2], d = points[i + 3];
        return 0.5f * ((-1 * a + 3 * b - 3 * c + d) * (u * u * u) + (2 * a - 5 * b + 4 * c - d) * (u * u) + (c - a) * u + 2 * b);
    }
}
