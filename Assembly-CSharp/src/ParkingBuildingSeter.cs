/*
 * An empty MonoBehaviour; it adds no fields or methods.
 */
using Coldfix;
using UnityEngine;

public class ParkingBuildingSeter : MonoBehaviour
{
}
