/*
 * Non-generic serializable form holding a CardAction subclass name.
 */
using System;

[Serializable]
public class SubclassPropertyCardAction : SubclassProperty<CardAction> 
{
	public SubclassPropertyCardAction()
	{}
}
