/*
 * Static helpers used across the game: series-based trigonometry and square root, degree-radian
 * conversion, and 2D distance and angle. Also hex colour parsing, Unity layer and rect helpers,
 * Unix-time conversion, relative-time and ordinal text, SHA-256 hex digests and opening the
 * Android store page. The helpers are independent, except that the trig functions build on MySin
 * and CreateColorRGB builds on ToInt_from16 and the BitColor masks.
 */
using UnityEngine;
using System.Collections;

public class CommonUtility
{
	public static readonly string ANDROID_PACKAGE = "jp.co.norlera.games.remonster";
	public static readonly string IOS_APP_ID = "YOUR_IOS_APP_ID";


	public enum eRectPosition
	{
		RectLeft = 0,
		RectRight,
		RectCenter
	}

	public static float PI = 3.1415926535897932384626433832795028841971f;
	
	/// <summary>
	/// Values within [-PI/2, PI/2] come back unchanged. Outside that range, a share of PI/2,
	/// divided by one plus the count of whole overflows, is moved toward zero. For x = -2, overNum
	/// = (int)(2 / 1.571) = 1, and the result is -2 + 1.571 / 2 ≈ -1.215.
	/// </summary>
	static public float Cramp( float x ) 
	{
		float ans = x;
		
		if( ans < -PI / 2 )
		{
			int overNum = (int)( ans * -1 / ( PI / 2 ) );
			ans += PI / 2 / ( overNum + 1 );
			return ans;
		}
		
		if( ans > PI / 2  )
		{
			int overNum = (int)( ans / PI );
			ans -= PI / 2 / ( overNum + 1 );
			return ans;
		}
		
		return ans;
	}
	
	static public float MySin( float x ) 
	{
		return MySin( x, 10.0f );
	}
	
	static public float MySin( float x, float nMAX )
	{
		// Removes whole turns of 2*PI. The cast truncates toward zero, so the reduced x keeps its
		// sign and lies in (-2*PI, 2*PI).
		x -= ((int)( x / ( ( 2.0f ) * PI ) )) * 2 * PI;
		float ans = x;
		float tmp = x;
		
		// Taylor series: each term is the previous one times -x^2 / ((2i+1)(2i)). So i = 1 turns x
		// into -x^3/6, i = 2 adds x^5/120, and nMAX counts the terms after x.
		for( int i = 1; i <= nMAX; i++ )
		{
			tmp *= -( x * x ) / ( ( 2 * i + 1 ) * ( 2 * i ) );
			ans += tmp;
		}
		return ans;
	}
	
	static public float MyCos( float x ) 
	{
		return MyCos( x, 10.0f );
	}
	
	static public float MyCos( float x, float nMAX ) 
	{
		// Uses cos(x) = sin(PI/2 - x), so it shares MySin's series and term count.
		return MySin( PI / 2 - x, nMAX );
	}
	
	static public float MyArctan( float _value )
	{
		float x = _value;
		// First two terms of the arctangent series, x - x^3/3; for example, 0.5 gives 0.5 - 0.0417
		// = 0.4583.
		return x - x * x * x / 3;
	}
	
	static public float MyTan( float x ) 
	{
		return MyTan( x, 10.0f );
	}
	
	static public float MyTan( float x, float nMAX ) 
	{
		return MySin( x, nMAX ) / MyCos( x, nMAX );
	}
	
	static public float MySqrt( float x, int nMAX ) 
	{
		// Zero and negative inputs return 0 rather than NaN.
		if( x <= 0 )
		{
			return 0.0f;
		}
		
		float ans = x;
		
		// Newton's method starting from x and run nMAX+1 times; for x = 4 it goes 4, 2.5, 2.05,
		// then about 2.0006.
		for( int i = 0; i <= nMAX; i++ )
		{
			ans = ( ans + x / ans ) / 2;
		}
		
		return ans;
	}
	
	static public float Ragian( float _degree )
	{
		return _degree * PI/180.0f;
	}
	
	static public float Degree( float _radian )
	{
		return _radian * 180.0f/PI;
	}

	static public float GetDistance( Vector3 _pos1, Vector3 _pos2 )
	{
		// Uses only x and y, so points that differ only in z are at distance 0.
		float dist = Mathf.Sqrt( ( _pos2.x - _pos1.x ) * ( _pos2.x - _pos1.x ) + ( _pos2.y - _pos1.y ) * ( _pos2.y - _pos1.y ) );	
		return dist;
	}

	static public float GetAngle( Vector3 _pos1, Vector3 _pos2 )
	{
		// Atan2 takes dx first, so the angle is measured from the +y axis toward +x. A target
		// straight to the right (dx 1, dy 0) gives 90, and one straight up gives 0.
		float radian = Mathf.Atan2( _pos2.x - _pos1.x, _pos2.y - _pos1.y );
		return CommonUtility.Degree( radian );
	}
	
	static public Vector3 Vector3Copy( Vector3 _target )
	{
		Vector3 result = new Vector3( _target.x, _target.y, _target.z );
		return result;
	}

	static public void Vector3Copy( ref Vector3 _to, Vector3 _from )
	{
		_to.x = _from.x;
		_to.y = _from.y;
		_to.z = _from.z;
	}

	public static int ToInt_from16(string from16)
	{
		// Parses base 16; for example, "FF8000" gives 16744448.
		int color16 = System.Convert.ToInt32(from16, 16);
		return color16;
	}

	public static int BitColorR(int num16)
	{
		// Masks the top byte of a 24-bit RGB value and shifts it down; for 0xFF8000, R is 255, G
		// is 128 and B is 0.
		int FF = System.Convert.ToInt32("FF0000", 16);		
		int result = num16 & FF;
		return result >> 16;
	}
	
	public static int BitColorG(int num16)
	{
		int FF = System.Convert.ToInt32("00FF00", 16);		
		int result = num16 & FF;
		return result >> 8;
	}
	
	public static int BitColorB(int num16)
	{
		int FF = System.Convert.ToInt32("0000FF", 16);
		int result = num16 & FF;
		return result;
	}

	static public Color CreateColorRGB( string from16 )
	{
		int color16 = ToInt_from16(from16);
		// Each 0-255 channel is scaled to 0-1 for Unity's Color, and the three-argument
		// constructor sets alpha to 1.
		return new Color( BitColorR( color16 ) / 255.0f, BitColorG( color16 ) / 255.0f, BitColorB( color16 ) / 255.0f );
	}

	static public void SetLayerRecursively( GameObject self, int layer)
	{
		self.layer = layer;
		// Recurses depth first through every descendant.
		foreach( Transform child in self.transform)
		{
			CommonUtility.SetLayerRecursively( child.gameObject, layer );
		}
	}

	static public Rect CreateRect( float RatioX, float RatioY, float size, float px, float py ) 
	{
		return CreateRect( RatioX, RatioY, size, px, py, eRectPosition.RectLeft );
	}
	
	static public Rect CreateRect( float RatioX, float RatioY, float size, float px, float py , eRectPosition rectPos) 
	{
		// size scales both ratios. RectLeft keeps (px, py) as the origin corner, RectCenter
		// centres the rect on it, and RectRight moves it back by the full width and height. For
		// example, ratios 2 and 1, size 10, point (100, 50) and centre give Rect(90, 45, 20, 10).
		float SizeX = RatioX * size;
		float SizeY = RatioY * size;
		float posX = 0.0f;
		float posY = 0.0f;
		
		if( rectPos == eRectPosition.RectCenter )
		{
			posX = -SizeX / 2;
			posY = -SizeY / 2;
		}
		else if( rectPos == eRectPosition.RectRight )
		{
			posX = -SizeX;
			posY = -SizeY;
		}
				
		Rect result = new Rect( px + posX, py + posY, SizeX, SizeY );
		return result;
	}
	
	static public bool IsMobilePlatform()
	{
		if( Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer )
		{
			return true;
		}	
		return false;
	}

	public static T[] ListToArray<T>( ArrayList _list )
	{
		T[] result = new T[_list.Count];
		for( int i = 0 ; i < result.Length ; ++i )
		{
			// Casts each element, so an element of another type throws InvalidCastException.
			result[i] = (T)_list[i];
		}
		return result;
	}

	public static System.DateTime GetNowTime()
	{
		return System.DateTime.Now;
	}

	public static System.DateTime UnixToDate( long _seconds )
	{
		// Counts seconds from UNIX_EPOCH in UTC, then converts the result to local time.
		return UNIX_EPOCH.AddSeconds( _seconds ).ToLocalTime();
	}

	public static long DateToTime( System.DateTime _date )
	{
		// Converts to UTC first, so local inputs give the same count. The cast drops fractional
		// seconds, so 90.7 s after the epoch gives 90.
		_date = _date.ToUniversalTime();
		return (long)( _date - UNIX_EPOCH ).TotalSeconds;
	}
	
	private static readonly System.DateTime UNIX_EPOCH = new System.DateTime( 1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc );
	public static Quaternion TransfromRotation( float _x, float _y, float _z )	
	{
		// Angles are Euler degrees, applied through Quaternion.Euler.
		return Quaternion.Euler( _x, _y, _z );
	}

	// Enumの要素数
	public static int GetEnumLength<T>()
	{
		return System.Enum.GetValues(typeof(T)).Length;
	}

 	// 日時差更新	
	public static string GetLastLoginTime( System.DateTime _now, System.DateTime _last )
	{
		// Reports only the largest non-zero unit among days, hours, minutes and seconds, with a
		// Japanese "ago" suffix; 1 day 5 hours gives "1日前". A span under one second, or a negative
		// span where _last is after _now, gives an empty string.
		System.TimeSpan span = _now - _last;
		if( span.Days > 0 )
		{
			return span.Days.ToString() + "日前";
		}
		else if( span.Hours > 0 )
		{
			return span.Hours.ToString() + "時間前";
		}
		else if( span.Minutes > 0 )
		{
			return span.Minutes.ToString() + "分前";
		}
		else if( span.Seconds > 0 )
		{
			return span.Seconds.ToString() + "秒前";
		}
		else
		{
			return string.Empty;
		}
	}
	// SHA-256取得
	public static string SHA256( string _planeStr )
	{
		System.Text.UTF8Encoding enc = new System.Text.UTF8Encoding();
		System.Security.Cryptography.SHA256 sha256 = System.Security.Cryptography.SHA256.Create();
		
		string hashedStr = string.Empty;
	
		// UFT8→Byte
		byte[] bytes = enc.GetBytes(_planeStr);
		// ハッシュ取得
		byte[] hashedBytes = sha256.ComputeHash(bytes);
		// 取得したハッシュをstringに変換する
		foreach(byte b in hashedBytes)
		{
			// x2 writes each byte as two lowercase hex digits, so the 32-byte hash always becomes
			// 64 characters.
			hashedStr += string.Format("{0,0:x2}", b);
		}
		
		// 返却
		return hashedStr;
	}
	//ストアを開く
	public static void ToStore()
	{
		string url = string.Empty;
		// Builds the Android store address for ANDROID_PACKAGE with the Japanese language
		// parameter, whatever the current platform.
		url =  "https://play.google.com/store/apps/details?id=" + ANDROID_PACKAGE + "&hl=ja";
		Application.OpenURL( url );		
	}

	public static string GetRankingUnit( int _rank, bool _isLarge = false )
	{
		// English ordinal suffix from the last two digits. A tens digit of 1 forces th, so 11, 12
		// and 113 give th. Otherwise 1, 2 and 3 give st, nd and rd, so 21 is st and 102 is nd.
		// Negative ranks give th, since C# remainders keep the sign. _isLarge only capitalises the
		// first letter.
		string strUnit = string.Empty;

		//10の位が１は全て"th"
		if( ( _rank / 10 ) % 10 != 1 )
		{
			if( ( _rank % 10 ) == 1 )
			{
				strUnit = ( _isLarge ) ? "St" : "st";
			}
			else if( ( _rank % 10 ) == 2 )
			{
				strUnit = ( _isLarge ) ? "Nd" : "nd";
			}
			else if( ( _rank % 10 ) == 3 )
			{
				strUnit = ( _isLarge ) ? "Rd" : "rd";
			}
			else
			{
				strUnit = ( _isLarge ) ? "Th" : "th";
			}
		}
		else
		{
			strUnit = ( _isLarge ) ? "Th" : "th";
		}

		return strUnit;
	}

	// 施設内残り時間短縮判定
	public static System.TimeSpan GetFacilityTimeLeft( System.TimeSpan _span ) 
	{
		int _hour = _span.Hours;	//残り時間IF有りと無しあるので24以上の値も無いといけない	
		int _minute = _span.Minutes;
		int _sec = _span.Seconds;
	
		//１日以上か
		_hour += _span.Days * 24;	
	
		//分59超えはない筈だが
		if( _minute > 59 )
		{
			_hour++;
			_minute = 0;
		}
	
		//計算
		System.TimeSpan result = new System.TimeSpan( _hour, _minute, _sec ); 
		// Days are folded into the hour count. The rebuilt TimeSpan has the same length but drops
		// milliseconds, so 1 day 2:03:04.5 becomes 26 hours, 3 minutes and 4 seconds, which is
		// 1.02:03:04.
		return result;
	}
}
