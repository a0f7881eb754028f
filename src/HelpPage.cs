/*
 * Singleton that holds a reference to the current help object.
 */
using UnityEngine;

public class HelpPage : Singleton<HelpPage>
{
    public GameObject currentHelpObject;
}
