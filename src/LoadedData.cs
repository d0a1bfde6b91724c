using System;

/// <summary>
/// A banner or popup entry: the image url, a value ("false" means screen is an in-app screen name)
/// and the screen name or link to open on a click.
/// </summary>
[Serializable]
public class LoadedData
{
    public string url;
    public string value;
    public string screen;
}
