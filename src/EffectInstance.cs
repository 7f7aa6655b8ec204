/// <summary>
/// Numbers each new effect sequentially from zero via a static counter.
/// </summary>
public class EffectInstance
{
	private static int idNext = 0;
	private int id;

	public EffectInstance()
	{
		id = idNext;
		idNext ++;
	}
}
