using System;
using UnityEngine;

/// <summary>
/// Asset data for a readme: an icon, a title, a list of text sections with optional links, and a
/// layout flag.
/// </summary>
public class Readme : ScriptableObject
{
    public Texture2D icon;
    public string title;
    public Section[] sections;
    public bool loadedLayout;

    [Serializable]
    public class Section
    {
        public string heading, text, linkText, url;
    }
}
