/*
 * Holds four public, Unity-serialized floats (offsets, radius and scale), with no logic.
 */
using UnityEngine;
public class CollisionObject : MonoBehaviour
{
	public float xOffset;
	public float yOffset;
	public float radius;
	public float scale;
}
