/// <summary>
/// PK origins; FromRanking and FromGame share FromRank's value.
/// </summary>
public enum PKType
{
    FromRank,
    FromFamily,
    FromTournament,
    FromRanking = FromRank,
    FromGame = FromRank,
}
