/*
 * Holds the page address strings opened in the web view. The help, news and character detail pages
 * are built on the shared DOMAIN_HEADER prefix, and the others are full addresses.
 */
namespace WEBVIEW
{
	public class HtmlUrl
	{
		private static readonly string DOMAIN_HEADER = @"https://cdn.example/";
		public static readonly string RULE			= @"http://www.publisher.example/app/rule.html";
		public static readonly string HELP			= DOMAIN_HEADER + @"page/help.html";
		public static readonly string SPECIFIC_GOODS = @"http://www.publisher.example/pages/tokushoho/";
		public static readonly string FUND_SETTLEMENT = @"http://www.publisher.example/app/sikinkesaiho.html";
		public static readonly string NEWS = DOMAIN_HEADER + @"page/news.html";
		public static readonly string GATSHA_DETAIL = DOMAIN_HEADER + @"page/chara.html";
	}
}
