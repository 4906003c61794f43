/*
 * A component with no members; attaching it adds no behaviour by itself.
 */
using UnityEngine;

public class SelectParentExcluder : MonoBehaviour
{
}
