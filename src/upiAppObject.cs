/*
 * Plain data holder pairing an app name and package with a sort order and sprite.
 */
using UnityEngine;
public class upiAppObject
{
    public string appName, package;
    public int sortOrder;
    public Sprite appSprite;
}
