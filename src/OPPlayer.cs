/*
 * Declares a component with no members, so attaching it adds no behaviour.
 */
using UnityEngine;
using DG.Tweening;

public class OPPlayer : MonoBehaviour {
}
