/*
 * Holds fixed external link strings: two store product pages carrying an associate tag and one
 * social account page.
 */
namespace EXTERNAL
{
	public class ExternalUrl
	{
		public static readonly string ORIGINAL		= "http://www.amazon.co.jp/dp/4434169343?tag=YOUR_ASSOCIATE_TAG";
		public static readonly string COMMICS		= "http://www.amazon.co.jp/dp/4434201883?tag=YOUR_ASSOCIATE_TAG";
		public static readonly string TWITTER		= "https://twitter.com/sample_game_account";
	}

}
