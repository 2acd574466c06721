// Stand-in for Simple Waypoint System (SWS) on DOTween (DG.Tweening): a PathManager's waypoints and
// the splineMove that runs an object along a Catmull-Rom curve through them. A tween's
// fullPosition is the distance along the curve in units of the speed StartMove was called with.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;

namespace DG.Tweening
{
    public enum PathType { Linear, CatmullRom }
    public enum PathMode { Ignore, Full3D, TopDown2D, Sidescroller2D }

    public class Tween
    {
        readonly Func<float, float> place;
        float position;

        internal Tween(Func<float, float> place) { this.place = place; }

        // Setting it moves the object at once.
        public float fullPosition { get => position; set => position = place(value); }
    }
}

namespace SWS
{
    public class PathManager : MonoBehaviour
    {
        public Transform[] waypoints;
        Transform[] measured;
        Curve curve;

        internal Curve Curve
        {
            get
            {
                if (measured != waypoints) curve = new Curve(waypoints.Select(w => w.position).ToArray());
                measured = waypoints;
                return curve;
            }
        }
    }

    // The curve is sampled into short chords, so a distance along it is found by a search.
    class Curve
    {
        const int Steps = 16;
        readonly List<Vector3> points = new List<Vector3>();
        readonly List<float> distances = new List<float>();
        internal readonly float[] waypointDistance;
        internal float Length => distances[distances.Count - 1];

        internal Curve(Vector3[] p)
        {
            waypointDistance = new float[p.Length];
            for (int i = 0; i < p.Length; i++)
            {
                waypointDistance[i] = Add(p[i]);
                if (i == p.Length - 1) break;
                Vector3 p0 = p[Math.Max(i - 1, 0)], p1 = p[i], p2 = p[i + 1], p3 = p[Math.Min(i + 2, p.Length - 1)];
                for (int s = 1; s < Steps; s++)
                {
                    float t = (float)s / Steps, t2 = t * t, t3 = t2 * t;
                    Add(0.5f * (2 * p1 + (p2 - p0) * t + (2 * p0 - 5 * p1 + 4 * p2 - p3) * t2 + (3 * p1 - p0 - 3 * p2 + p3) * t3));
                }
            }
        }

        float Add(Vector3 p)
        {
            distances.Add(points.Count == 0 ? 0 : distances[distances.Count - 1] + Vector3.Distance(points[points.Count - 1], p));
            points.Add(p);
            return distances[distances.Count - 1];
        }

        internal Vector3 At(float d, out Vector3 direction)
        {
            int k = distances.BinarySearch(d);
            if (k < 0) k = ~k - 1;
            k = Math.Max(0, Math.Min(k, points.Count - 2));
            while (k > 0 && points[k + 1] == points[k]) k--;
            direction = (points[k + 1] - points[k]).normalized;
            float span = distances[k + 1] - distances[k];
            return Vector3.Lerp(points[k], points[k + 1], span > 0 ? (d - distances[k]) / span : 0);
        }

        // The last waypoint at or behind the distance.
        internal int PointAt(float d)
        {
            int k = Array.BinarySearch(waypointDistance, d + 1e-4f);
            return k < 0 ? Math.Max(0, ~k - 1) : k;
        }
    }

    public class splineMove : MonoBehaviour
    {
        public PathManager pathContainer;
        public PathType pathType = PathType.CatmullRom;
        public PathMode pathMode = PathMode.Full3D;
        public float speed = 5f;
        public Tween tween;
        float startSpeed;
        bool paused, reversed;

        public int currentPoint => tween == null ? 0 : pathContainer.Curve.PointAt(tween.fullPosition * startSpeed);

        public void StartMove()
        {
            startSpeed = speed;
            paused = reversed = false;
            tween = new Tween(Place);
            tween.fullPosition = 0;
        }

        public void Pause() => paused = true;
        public void Resume() => paused = false;
        public void Reverse() => reversed = !reversed;
        public void ChangeSpeed(float value) => speed = value;
        public void GoToWaypoint(int index) => tween.fullPosition = pathContainer.Curve.waypointDistance[index] / startSpeed;

        // It moves speed units a second of game time while playing, and stops at either end.
        void Update()
        {
            if (tween != null && !paused && speed != 0) tween.fullPosition += (reversed ? -speed : speed) / startSpeed * Time.deltaTime;
        }

        float Place(float position)
        {
            Curve curve = pathContainer.Curve;
            position = Mathf.Clamp(position, 0, curve.Length / startSpeed);
            transform.position = curve.At(position * startSpeed, out Vector3 direction);
            if (pathMode == PathMode.TopDown2D)
                transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg + (reversed ? 180 : 0));
            return position;
        }
    }
}
