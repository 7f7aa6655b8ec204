using System.Collections.Generic;

/// <summary>
/// View of a hero on the table: its attributes (morale, stats) follow the character instance.
/// </summary>
[System.Serializable]
public class CardViewCharacter : CardView
{
	[System.Serializable]
	public class AttributeText
	{
		public AttType type;
		public Gfx2DMesh_Text text;
	}

	public List<AttributeText> attributeTexts = new List<AttributeText>();

	public override void Refresh()
	{
		base.Refresh();

		if (cardInst != null)
		{
			attributeTexts.ForEach(at => SetAttributeText(at, cardInst.FindAttribute(at.type)));
		}
	}

	public override void OnAttributeChanged(AttributeInstance attrib, int delta, int oldValue, ModificationType modType)
	{
		base.OnAttributeChanged(attrib, delta, oldValue, modType);

		attributeTexts.FindAll(at => at.type == attrib.type).ForEach(at => SetAttributeText(at, attrib));
	}

	void SetAttributeText(AttributeText at, AttributeInstance attInst)
	{
		// A character without this attribute hides its text.
		at.text.gameObject.SetActive(attInst != null);
		if (attInst != null)
		{
			at.text.SetText(attInst.Value.ToString());
			at.text.SetColor(GetColorForEffect(attInst));
		}
	}
}
