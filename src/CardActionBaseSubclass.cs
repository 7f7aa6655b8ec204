/// <summary>
/// Empty subclass of the reflection-based registry of CardAction subclasses.
/// </summary>
public class CardActionBaseSubclass : SubclassUtility<CardAction>
{
}
