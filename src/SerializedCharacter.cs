/// <summary>
/// Plain data holder for a character's id, experience, stamina and time.
/// </summary>
public class SerializedCharacter
{
	public string characterId;
	public int exp;
	public int stamina;
	public double time;
}
