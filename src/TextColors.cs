// The colours of a card representation's texts: CardRepresentations.textsColors holds one; nothing reads it yet.
[System.Serializable] public class TextColors {}
