/// <summary>
/// Three internal values coded 0 to 2; val1 is the default.
/// </summary>
internal enum TestEnum
{
	val1,
	val2,
	val3
}
