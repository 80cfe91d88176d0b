// Stands in for the game's server: system/… (revisions, time, master data, resources, notices).
using System;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class SystemHandlers
	{
		public static void Register(GameServer _server)
		{
			_server.Add("system/revisions", Revisions, false);
			_server.Add("system/now", Now, false);
			_server.Add("system/masters", Masters);
			_server.Add("system/resources", Resources);
			_server.Add("system/notices", Notices);
		}

		/// <summary>Read by CmpTitleScene.VersionCheck_Next: master, notice, resource, client_min_ver_android.</summary>
		private static JsonObject Revisions(Request _req)
		{
			return new JsonObject { ["revisions"] = _req.State.Seed.Revisions.DeepClone() };
		}

		/// <summary>Connector.GetServerTime keeps "now"; sign-up and login hash it.</summary>
		private static JsonObject Now(Request _req)
		{
			return new JsonObject { ["now"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
		}

		/// <summary>The tables the title writes into master.db (MasterAccess.TABLE_NAME_*), and service_setting.</summary>
		private static JsonObject Masters(Request _req)
		{
			return (JsonObject)_req.State.Seed.Masters.DeepClone();
		}

		/// <summary>Response.ReadResources: resource_list of {id, device_type, res_type, ver_num, url}.</summary>
		private static JsonObject Resources(Request _req)
		{
			return new JsonObject { ["resource_list"] = _req.State.Seed.Resources.DeepClone() };
		}

		/// <summary>Response.ReadNotices: notice_list.</summary>
		private static JsonObject Notices(Request _req)
		{
			return new JsonObject { ["notice_list"] = _req.State.Seed.Notices.DeepClone() };
		}
	}
}
