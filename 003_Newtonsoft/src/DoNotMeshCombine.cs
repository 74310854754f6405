/*
 * An empty component with no fields or methods; it can only serve as a marker.
 */
using UnityEngine;

public class DoNotMeshCombine : MonoBehaviour
{
}
