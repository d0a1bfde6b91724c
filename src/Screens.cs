/*
 * Pairs a screen id and layer with a GameObject, which is the prefab in the loader's list and the
 * live instance in the clones it spawns.
 */
using System;
using UnityEngine;

[Serializable]
public class Screens
{
    public int id;
    public GameObject screen;
    public ScreenLayer layer;

    public Screens()
    {
    }

    public Screens(int id, GameObject screen, ScreenLayer layer)
    {
        this.id = id;
        this.screen = screen;
        this.layer = layer;
    }

    public Screens Clone()
    {
        return new Screens
        {
            id = id,
            layer = layer,
            screen = screen
        };
    }
}
