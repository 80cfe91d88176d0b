/// <summary>
/// Counting starts at 1, so a default 0 matches no named grade.
/// </summary>
public enum DropGrade {
	Common = 1,			// コモン
	Uncommon,			// アンコモン
	Rare,				// レア
}
