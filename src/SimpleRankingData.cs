
/// <summary>
/// Plain holder for one ranking row built by CmpSimpleRanking.
/// </summary>
public class SimpleRankingData
{
    public int id_;

    public string userName_;

    public int rank_;

    public int point_;

    public bool isMyData_;
}
