using UnityEngine;
using ILRuntime.Runtime.Enviorment;

/// <summary>
/// Lets hotfix code pass Vector3 by value, without boxing.
/// </summary>
public class Vector3Binder : ValueTypeBinder<Vector3>
{
}
