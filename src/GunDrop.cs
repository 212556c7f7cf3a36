/*
 * Holds the gun prefab and sprite that a dropped gun object carries.
 */
using UnityEngine;

public class GunDrop : MonoBehaviour
{
    public GameObject GunPrf;
    public Sprite image;
}
