/*
 * Non-generic serializable form holding a TransitionBase subclass name.
 */
using System;

[Serializable]
public class SubclassPropertyTransition : SubclassProperty<TransitionBase> 
{
	public SubclassPropertyTransition()
	{}
}
