/// <summary>
/// Empty subclass of the reflection-based registry of TransitionBase subclasses.
/// </summary>
public class TransitionBaseSubclass : SubclassUtility<TransitionBase>
{
}
