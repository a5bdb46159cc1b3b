/*
 * An empty MonoBehaviour that adds no fields, methods or messages.
 */
using UnityEngine;

public class KeyboardController : MonoBehaviour
{
}
