/// <summary>
/// Values 1 and 2 act as separate bits; 3 is both of them combined.
/// </summary>
internal enum MatchState
{
	HasSymbol = 1,
	HasMatch = 2,
	HasSymbolAndMatch = 3
}
