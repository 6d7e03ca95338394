using UnityEngine;
using ILRuntime.Runtime.Enviorment;

/// <summary>
/// Lets hotfix code pass Quaternion by value, without boxing.
/// </summary>
public class QuaternionBinder : ValueTypeBinder<Quaternion>
{
}
