/*
 * Asset holding a plain, editable list of tooltip strings with no lookup logic.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "TextsTooltipsAsset", menuName = "TextsTooltips/TextsTooltipsAsset", order = 0)]
public class TextsTooltipsAsset : ScriptableObject
{
    public List<string> texts;
}
