/*
 * Pairs a tk2d toggle control with an actor type.
 */
using UnityEngine;

public class HeroObject : MonoBehaviour
{
    public tk2dUIToggleControl toggleControl;
    public ActorType type;
}
