/*
 * The player's saved settings asset; the scripts here only hold a reference to it.
 */
using UnityEngine;

public class SavedSettings : ScriptableObject
{
}
