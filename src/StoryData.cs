/*
 * Parses a story record from JSON and keeps its optional content_list as StoryContentData items;
 * ConvertContentList joins their brace-wrapped texts with commas.
 */
using System.Collections.Generic;

/*
 * StoryData簡易クラス
 */
public class StoryData
{
	public int id_;
	
	public string name_;
	
	public string content_;
	
	
	private List<StoryContentData> contentList_;
	
	public StoryData( JsonData _json)
	{
		if (_json == null) {
			return;
		}
		
		id_ = _json.GetInt("id");
		name_ = _json.GetString("name");
		content_ = _json.GetString( "content" );
		
		TraceLogUtility.Log( "StoryData parse" );
		
		// A missing content_list leaves contentList_ null, and ConvertContentList then returns an
		// empty string.
		JsonData[] jsonAry = _json.GetJsonArray ("content_list");
		if( jsonAry != null )
		{
			TraceLogUtility.Log( "StoryContentData=OK" );
			contentList_ = new List<StoryContentData> ();
			foreach (JsonData item in jsonAry) {
				StoryContentData contentData = new StoryContentData (item);
				contentList_.Add (contentData);
			}
		}
		else
		{
			TraceLogUtility.Log( "StoryContentData=null" );
		}
	}
	
	/// <summary>
	/// Builds the text in list order and skips null items. For example, item contents "a":1 and
	/// "b":2 give {"a":1},{"b":2}.
	/// </summary>
	public string ConvertContentList ()
	{
		string ret = string.Empty;
		
		if (contentList_ != null) {
			foreach (StoryContentData item in contentList_) {
				if (item == null) {
					continue;
				}
				
				if (string.IsNullOrEmpty (ret) == false) {
					ret += ",";
				}
				ret += item.contentJsonText_;
			}
		}
		else
		{
			TraceLogUtility.Log( "StoryData#ConvertContentList contentLiist null" );
		}
		
		return ret;
	}
}

/*
 * StoryContentData簡易クラス
 */
public class StoryContentData
{
	public int subId_;
	
	public string content_;
	
	public string contentJsonText_;
	
	
	public StoryContentData( JsonData _json )
	{
		subId_ = _json.GetInt("sub_id");
		content_ = _json.GetString( "content" );
		// Stores the brace-wrapped content in contentJsonText_; empty or null content gives an
		// empty string.
		convertJsonStr( content_ );

		TraceLogUtility.Log( "StoryContentData=" + content_ );
	}
	
	public string convertJsonStr( string _content )
	{
		if( !string.IsNullOrEmpty( _content ))
		{
			contentJsonText_ = "{" + _content + "}";
		}
		else
		{
			contentJsonText_ = string.Empty;
		}
		
		return contentJsonText_;
	}
}
