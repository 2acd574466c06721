// Stand-in for Ferr2D's path component: it gives the vertices that the scene sets, in world units.
using System.Collections.Generic;
using UnityEngine;

public class Ferr2D_Path : MonoBehaviour
{
    public List<Vector2> pathVerts = new List<Vector2>();

    public List<Vector2> GetVertsRaw() => pathVerts;
}
