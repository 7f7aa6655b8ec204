using System;

/// <summary>
/// Names a story (a sequence of dialogue lines) of the StoryManager asset.
/// </summary>
[Serializable]
public class StoryIdEnum : DynamicEnumBase
{
}
