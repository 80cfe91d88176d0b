/*
 * Holds one step of an adventure script read from JSON: scene type, sound, background, speaker,
 * two character slots and text settings. The static GetData overloads turn a JSON array into one
 * AdventureData per element, either from a resource file keyed by story name or from a supplied
 * object's story key. The constructor fills each field through JsonData getters, replacing missing
 * strings with empty strings and unknown scene types with nomal.
 */
using UnityEngine;


public class AdventureData
{	
	/// <summary>
	/// StringToType matches members by exact name against the scenetype string, so renaming a
	/// member changes which JSON values map to it.
	/// </summary>
	public enum SCENETYPE
	{
		nomal = 0,
		novel_lt,
		novel_ct,
		novel_cm,
		storytitle,
		placename,
		charstate,
	}
	public struct CHARSTATE
	{
		public string	name_;
		public int		face_;
		public int		startExePat_;
		public int		productionPat_;
		public int		endExePat_;
		
		public CHARSTATE( string _name, int _face, int _sp, int _pp, int _ep )
		{
			// Null names become empty so consumers can display or compare the name without a null
			// check.
			if( _name == null )
			{
				_name = string.Empty;
			}
			
			name_ = _name;
			face_ = _face;
			startExePat_ = _sp;
			productionPat_ = _pp;
			endExePat_ = _ep;
		}
	};

	public SCENETYPE sceneType_;	// シーンの種類			"scenetype"
	public string	bgmName_;		// BGM				"bgm"
	public string	seName_;		// SE				"se"
	public string	bgName_;		// BG表示の関数名		"bgname"
	public int		bgStartExePat_;	// BG登場値				"bg_s"
	public int		bgEndExePat_;	// BG退場値				"bg_e"
	public string	nameText_;		// キャラクター名		"nametext"
	public int		speakerNumber_;	// キャラクター認識値	"speaknum"
	public int		windowPat_;		// ウィンドウの見た目	"winpat"
	public CHARSTATE charR_;		//						"charr_name"
	public CHARSTATE charL_;		//						"charl_name"
	public string	mainText_;		// テキスト				"maintext"
	public int		textPat_;		// テキスト演出			"textpat"
	public bool		textMoment_;	// テキスト最後表示		"textmoment"
	public float	textSpeed_;		// テキスト表示速度		"textspeed"


	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="_json"></param>
	public AdventureData( JsonData _json )
	{
		// With null JSON no field is set, so textSpeed_ stays 0 instead of the 0.1 default and
		// strings stay null.
		if( _json != null )
		{
			textSpeed_ = 0.1f;
			// textSpeed_ keeps 0.1 when the key is absent; if the string exists but fails to
			// parse, TryParse writes 0 into it.
			if( _json.GetString( "textspeed" ) != null )
			{
				float.TryParse( _json.GetString( "textspeed" ), out textSpeed_ );
			}

			sceneType_ = StringToType( _json.GetString( "scenetype" ) );
			bgmName_ = SetString( _json.GetString( "bgm" ) );
			seName_ = SetString( _json.GetString( "se" ) );

			bgName_ = SetString( _json.GetString( "bgname" ) );
			bgStartExePat_ = _json.GetInt( "bg_s" );
			bgEndExePat_ = _json.GetInt( "bg_e" );
			nameText_ = SetString( _json.GetString( "nametext" ) );
			speakerNumber_ = _json.GetInt( "speaknum" );
			windowPat_ = _json.GetInt( "winpat" );

			charR_ = new CHARSTATE(	SetString( _json.GetString( "charr_name" ) ), 
				 		_json.GetInt( "charr_face" ), 
					 	_json.GetInt( "charr_s" ), 
					 	_json.GetInt( "charr_p" ), 
					 	_json.GetInt( "charr_e" ) );
			charL_ = new CHARSTATE(	SetString( _json.GetString( "charl_name" ) ), 
				       _json.GetInt( "charl_face" ), 
				       _json.GetInt( "charl_s" ), 
				       _json.GetInt( "charl_p" ), 
				       _json.GetInt( "charl_e" ) );

			mainText_ = SetString( _json.GetString( "maintext" ) );
			textMoment_ = _json.GetBool( "textmoment" );
			textPat_ = _json.GetInt( "textpat" );
		}
	}


	/// <summary>
	/// データ収集 リソースから
	/// </summary>
	/// <param name="_resourcePath">リソース内のパス</param>
	/// <param name="_storyName">リソース内のファイル名</param>
	/// <returns></returns>
	public static AdventureData[]	GetData( string _resourcePath, string _storyName )
	{
		AdventureData[] data;

		// リソースからデータをjsonへ
		JsonData json = new JsonData();
		json.ParseResource( _resourcePath );
		// jd.Length sizes the result, so the array holds exactly one entry per JSON element, in
		// the same order.
		JsonData[] jd = json.GetJsonArray( _storyName );

		//returnするデータ数の要素を入れる
		data = new AdventureData[jd.Length];

		//データ作って返す
		for( int i = 0; i < jd.Length; ++i )
		{
			data[i] = new AdventureData( jd[i] );
		}

		return data;
	}

	//データ収集　外部から
	public static AdventureData[]	GetData( JsonData _json )
	{
		AdventureData[] data;
		
		JsonData[] jd = _json.GetJsonArray( "story" );
		
		//returnするデータ数の要素を入れる
		data = new AdventureData[jd.Length];
		
		//データ作って返す
		for( int i = 0; i < jd.Length; ++i )
		{
			data[i] = new AdventureData( jd[i] );
		}
		
		return data;
	}


	/// <summary> string型をstring型に変換（失敗したら""で置き換え）</summary>
	private string SetString( string _string )
	{
		if( _string == null )
		{
			_string = string.Empty;
		}
		return _string;
	}

	/// <summary> string型をenum型に変換  </summary>
	public static SCENETYPE StringToType( string _id )
	{
		// Compares against each member name case-sensitively: "novel_ct" returns novel_ct, while
		// null or "Novel_ct" logs a warning and falls back to nomal.
		foreach( SCENETYPE type in System.Enum.GetValues( typeof(SCENETYPE) ) )
		{
			if( _id == type.ToString() )
			{
				return type;
			}
		}
		
		// 想定外の場合
		TraceLogUtility.Log( "[!] 想定外のidです ("+_id+") --- AdventureData" );
		return SCENETYPE.nomal;
	}
}
