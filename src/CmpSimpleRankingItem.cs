/*
 * Fills one ranking row with a player's name, points and rank. setTexts shows the points followed
 * by an NGUI color tag before "pt", so 1500 becomes "1500[00ff00]pt". Ranks 1 to 3 each activate
 * their own badge object and leave the rank text empty. Any other rank hides all three badges and
 * prints the number joined to CommonUtility.GetRankingUnit(_rank, false).
 */
using UnityEngine;

public class CmpSimpleRankingItem : MonoBehaviour
{
    public GameObject Rank1_;
    public GameObject Rank2_;
    public GameObject Rank3_;
    public UILabel RankTextLabel_;
    public UILabel NameTextLabel_;
    public UILabel PointTextLabel_;

    private void Start()
    {
    }

    private void Update()
    {
    }

    public void setTexts(int _rank, string _name, int _point)
    {
        this.NameTextLabel_.text = _name;
        this.PointTextLabel_.text = string.Empty + _point + "[00ff00]pt";
        // Every case sets all three badges, so a reused row never keeps a badge from an earlier
        // rank.
        switch (_rank)
        {
            case 1:
                this.Rank1_.SetActive(true);
                this.Rank2_.SetActive(false);
                this.Rank3_.SetActive(false);
                this.RankTextLabel_.text = string.Empty;
                break;
            case 2:
                this.Rank1_.SetActive(false);
                this.Rank2_.SetActive(true);
                this.Rank3_.SetActive(false);
                this.RankTextLabel_.text = string.Empty;
                break;
            case 3:
                this.Rank1_.SetActive(false);
                this.Rank2_.SetActive(false);
                this.Rank3_.SetActive(true);
                this.RankTextLabel_.text = string.Empty;
                break;
            default:
                this.Rank1_.SetActive(false);
                this.Rank2_.SetActive(false);
                this.Rank3_.SetActive(false);
                this.RankTextLabel_.text = string.Concat(new object[]
                {
                    _rank,
                    CommonUtility.GetRankingUnit(_rank, false)
                });
                break;
        }
    }
}
