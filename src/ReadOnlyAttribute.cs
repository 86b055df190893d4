/*
 * Marker attribute for serialized fields, used with ReadOnly above.
 */
using UnityEngine;

public class ReadOnlyAttribute : PropertyAttribute {
}
