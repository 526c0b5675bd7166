/// <summary>
/// Result grades from Failed (-1) through SS (6), ordered by value.
/// </summary>
public enum LiveRank
{
	Failed = -1,
    LessD = 0,
    D = 1,
    C = 2,
    B = 3,
    A = 4,
    S = 5,
	SS = 6,
}
