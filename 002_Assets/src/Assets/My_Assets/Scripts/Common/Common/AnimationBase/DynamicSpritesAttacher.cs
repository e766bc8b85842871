/*
 * An empty MonoBehaviour with no fields or methods of its own.
 */
using UnityEngine;
using Object = UnityEngine.Object;

public class DynamicSpritesAttacher : MonoBehaviour
{
}
