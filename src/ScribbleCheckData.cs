using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The grid of check points a foam tool covers (local to its foam container).
/// </summary>
public class ScribbleCheckData : ScriptableObject
{
    public Vector2 gridSize;
    public List<Vector2> checkPoints = new List<Vector2>();
}
