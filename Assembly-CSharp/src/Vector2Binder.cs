using UnityEngine;
using ILRuntime.Runtime.Enviorment;

/// <summary>
/// Lets hotfix code pass Vector2 by value, without boxing.
/// </summary>
public class Vector2Binder : ValueTypeBinder<Vector2>
{
}
