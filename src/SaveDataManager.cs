/*
 * Typed wrapper over PlayerPrefs that reads, writes and deletes values named by the SaveData
 * enums, with one overload set each for strings, ints and floats. A single instance is created
 * eagerly and reached through GetInstance.
 */
using UnityEngine;

public class SaveDataManager 
{
	private SaveDataManager() {}
	private static SaveDataManager instance_ = new SaveDataManager();
	public static SaveDataManager GetInstance()
	{
		return instance_;
	}
	/// <summary>
	/// The type prefix keeps the three enums apart: a member named X is stored as string_X, int_X
	/// or float_X, so equal member names never collide.
	/// </summary>
	private string GetKey( SaveData.SD_STR _label ) { return "string_" + _label.ToString(); }
	private string GetKey( SaveData.SD_INT _label ) { return "int_" + _label.ToString(); }
	private string GetKey( SaveData.SD_FLOAT _label ) { return "float_" + _label.ToString(); }

	public void Set( SaveData.SD_STR _label, string _data )
	{
        // Storing null deletes the key, so a later Get returns the caller's default.
        if(_data == null)
        {
            PlayerPrefs.DeleteKey( GetKey( _label ) );
        }
        else
        {
            PlayerPrefs.SetString( GetKey( _label ), _data );
        }
	}
	public string Get( SaveData.SD_STR _label ){ return Get( _label, null ); }
	public string Get( SaveData.SD_STR _label, string _default )
	{
		// HasKey separates a stored empty string from an absent key, which yields _default, or
		// null for the one-argument overload.
		if( !PlayerPrefs.HasKey( GetKey( _label ) ) ) return _default;
		return PlayerPrefs.GetString( GetKey( _label ) );
	}
	public void Del( SaveData.SD_STR _label )
	{
		PlayerPrefs.DeleteKey( GetKey( _label ) );
	}
	public void Set( SaveData.SD_INT _label, int _data )
	{
		PlayerPrefs.SetInt( GetKey( _label ), _data );
	}
	/// <summary>
	/// Absent ints read as 0 unless a default is passed; absent floats likewise read as 0.0f.
	/// </summary>
	public int Get( SaveData.SD_INT _label ){ return Get( _label, 0 ); }
	public int Get( SaveData.SD_INT _label, int _default )
	{
		if( !PlayerPrefs.HasKey( GetKey( _label ) ) ) return _default;
		return PlayerPrefs.GetInt( GetKey( _label ) );
	}
	public void Del( SaveData.SD_INT _label )
	{
		PlayerPrefs.DeleteKey( GetKey( _label ) );
	}
	public void Set( SaveData.SD_FLOAT _label, float _data )
	{
		PlayerPrefs.SetFloat( GetKey( _label ), _data );
	}
	public float Get( SaveData.SD_FLOAT _label ){ return Get( _label, 0.0f ); }
	public float Get( SaveData.SD_FLOAT _label, float _default )
	{
		if( !PlayerPrefs.HasKey( GetKey( _label ) ) ) return _default;
		return PlayerPrefs.GetFloat( GetKey( _label ) );
	}
	public void Del( SaveData.SD_FLOAT _label )
	{
		PlayerPrefs.DeleteKey( GetKey( _label ) );
	}

}
