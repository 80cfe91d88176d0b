/*
 * Creates the adventure panel under a given parent and hands it its story source, returning the
 * panel's CmpAdventureMain so the caller can drive it. Every overload instantiates the same prefab
 * loaded through ResourceLoader, places it at local y 1000 and names it AdventurePanel. It then
 * passes either a file and story name or an already parsed JsonData to SetData.
 */
using UnityEngine;


public class AdventureCall
{
	/// <summary>
	/// jsonファイルからアドベンチャー起動
	/// </summary>
	/// <param name="_objParent">Prefabを格納するオブジェクト</param>
	/// <param name="_fileName">jsonファイル名</param>
	/// <param name="_storyName">ストーリー名</param>
	/// <param name="_cmpBaseScene">各シーンの基本ManagerのComponent</param>
	public static CmpAdventureMain CallAdventure( GameObject _objParent, string _fileName, string _storyName, CmpBaseScene _cmpBaseScene )
	{
		GameObject instance = NGUITools.AddChild( _objParent, GetAdventurePrefab() );
		instance.transform.localPosition = new Vector3( 0f, 1000f, 0f );
		instance.transform.name = "AdventurePanel";
		CmpAdventureMain cmp = instance.GetComponent<CmpAdventureMain>();
		cmp.SetData( _fileName, _storyName, _cmpBaseScene );
		return cmp;
	}

	public static CmpAdventureMain CallAdventure( GameObject _objParent, JsonData _json, CmpBaseScene _cmpBaseScene )
	{
		GameObject instance = NGUITools.AddChild( _objParent, GetAdventurePrefab() );
		instance.transform.localPosition = new Vector3( 0f, 1000f, 0f );
		instance.transform.name = "AdventurePanel";
		CmpAdventureMain cmp = instance.GetComponent<CmpAdventureMain>();
		cmp.SetData( _json, _cmpBaseScene );
		return cmp;
	}

	public static CmpAdventureMain CallAdventure( GameObject _objParent, string _storyName, CmpBaseScene _cmpBaseScene )
	{
		// Defaults the file to DataBase/Adventure, so callers only pick the story name inside it.
		return CallAdventure( _objParent, "DataBase/Adventure", _storyName, _cmpBaseScene );
	}

	//プレファブを取得します
	public static GameObject GetAdventurePrefab()
	{
		return Singleton<ResourceLoader>.instance.LoadPrefab( RCATEGORY.Adventure, "Prefabs/Adventure/AdventurePanel" );
	}
}
