/*
 * Holds one named text entry with its text lines, sound file names and character, renameable
 * through ChangeName.
 */
using UnityEngine;
using System.Collections.Generic;

internal struct GameTextsStruct
{
    public string textName;
    public List<string> text;
    public List<string> soundFileName;
    public string character;

    public void ChangeName(string newName)
    {
        textName = newName;
    }

};
