/*
 * Component linking a placed object to its PropTemplate, with placement, removal and damage hooks.
 */
using UnityEngine;

public class Prop : MonoBehaviour
{
    public PropTemplate template;

    public void OnPlaced()
    {

    }

    public void OnRemoved()
    {

    }

    public void OnDamage()
    {

    }
}
