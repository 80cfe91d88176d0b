/*
 * Describes one equipment type row, holding its id and category, built from JSON or a database
 * row. It also maps a numeric sprite id to an icon sprite name.
 */
namespace FitmentParam
{
	// 装備品外部タイプ
	public class FitmentType
	{
		public enum MasterParam
		{
			id,
			category,
		}

		public enum SpriteName
		{
			icon_waku = 0,
			icon_parts61 = 1,
			icon_parts62 = 2,
			icon_parts63 = 3,
			icon_parts64 = 4,
			icon_parts66 = 5,
			icon_parts65 = 6,
			icon_parts68 = 7,
			icon_parts69 = 8,
		}

		public int id_;
		public int category_;

		// constructor
		public FitmentType( JsonData _json )
		{
			if(_json != null){
				id_ = _json.GetInt( MasterParam.id.ToString() );
				category_ = _json.GetInt( MasterParam.category.ToString() );
			}
		}

		public FitmentType( ContentValues _values )
		{
			if(_values != null){
				id_ = (int)_values.Values[ MasterParam.id.ToString() ];
				category_ = (int)_values.Values[ MasterParam.category.ToString() ];
			}
		}

		// アイコン画像名取得
		public static string GetIconName( int _id )
		{
			// The enum value decides the name, not the digits in the member name, so 5 gives
			// icon_parts66 and 6 gives icon_parts65. An undefined id such as 12 comes back as
			// "12".
			return ((SpriteName)_id).ToString();
		}
	}
}
