/*
 * Scene references to a popup's message, two labelled buttons and its backdrop.
 */
using UnityEngine;

public class Popup : MonoBehaviour
{
    public tk2dTextMesh text;
    public tk2dUIItem button1;
    public tk2dUIItem button2;
    public tk2dTextMesh label1;
    public tk2dTextMesh label2;
    public GameObject background;
}
