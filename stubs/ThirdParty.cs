// Stand-ins for two third-party engine libraries that no registry serves: BezierSolution (a
// path and a walker that follows it) and Animui (a pop-up animation).
using System;
using System.Linq;
using UnityEngine;

namespace BezierSolution
{
    // The path runs straight through its points, given in world positions by the host.
    public class BezierSpline : MonoBehaviour
    {
        public Vector3[] points = new Vector3[0];

        internal float Length => points.Zip(points.Skip(1), Vector3.Distance).Sum();

        internal Vector3 GetPoint(float normalizedT)
        {
            float distance = normalizedT * Length;
            for (int i = 1; i < points.Length; i++)
            {
                float part = Vector3.Distance(points[i - 1], points[i]);
                if (distance <= part)
                {
                    return Vector3.MoveTowards(points[i - 1], points[i], distance);
                }
                distance -= part;
            }
            return points.Last();
        }
    }

    // While enabled and moving, walks its spline at speed metres per second and calls
    // onPathCompleted (wired by the scene) at the end. At speed 0 it leaves the object where it is.
    public class BezierWalkerWithSpeed : MonoBehaviour
    {
        public BezierSpline spline;
        public float speed = 5;
        public float NormalizedT;
        public Action onPathCompleted;

        private void Update()
        {
            if (spline == null || speed == 0 || NormalizedT >= 1)
            {
                return;
            }
            NormalizedT = Math.Min(1, NormalizedT + speed * Time.deltaTime / spline.Length);
            transform.position = spline.GetPoint(NormalizedT);
            if (NormalizedT >= 1)
            {
                onPathCompleted?.Invoke();
            }
        }
    }
}

namespace Animui
{
    public class PlopUpGraphical : MonoBehaviour
    {
        public void PlayAnimation() => Engine.Show(gameObject, "plop-up");
    }
}
