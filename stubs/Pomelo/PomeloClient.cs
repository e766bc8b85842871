// Stand-in for the Pomelo client and the game server behind it: replies come from the file named by POMELO_REPLIES.
using System;
using System.Collections.Generic;
using System.IO;
using SimpleJson;

namespace Pomelo.DotNetClient
{
	// The reply file:
	// { "requests": { "<route>": <reply object> or [<reply>, <reply>, ...] },
	//   "pushes": [ { "route": "<push route>", "after": "<request route, optional>", "body": { ... } } ],
	//   "handshake": { ... optional reply for connect } }
	public class PomeloClient
	{
		const string RepliesSetting = "POMELO_REPLIES";

		class Push
		{
			public string route;
			public string after;
			public JsonObject body;
			public bool delivered;
		}

		string host;
		int port;

		JsonObject handshake;
		Dictionary<string, List<JsonObject>> replies = new Dictionary<string, List<JsonObject>>();
		// counted for the whole run, so a new connection's retry gets the next reply
		static Dictionary<string, int> repliesUsed = new Dictionary<string, int>();
		List<Push> pushes = new List<Push>();
		HashSet<string> answeredRoutes = new HashSet<string>();
		Dictionary<string, List<Action<JsonObject>>> handlers = new Dictionary<string, List<Action<JsonObject>>>();

		public PomeloClient(string host, int port)
		{
			this.host = host;
			this.port = port;
			ReadReplies(Environment.GetEnvironmentVariable(RepliesSetting));
		}

		public void connect(JsonObject user, Action<JsonObject> handshakeCallback)
		{
			if (string.IsNullOrEmpty(host))
				throw new ArgumentException("pomelo: no server host to connect to");
			Console.WriteLine("pomelo connect " + host + ":" + port + " " + Text(user));
			// Unless the reply file has a handshake entry, the callback gets a fixed {"code": 200}
			// at once instead of the server's own handshake answer.
			JsonObject reply = handshake != null ? Copy(handshake) : new JsonObject { { "code", 200L } };
			if (handshakeCallback != null)
				handshakeCallback(reply);
		}

		/// <summary>
		/// The action runs before request returns, with the next reply from the file or a made-up
		/// code 500 reply for a route the file lacks, unlike the Pomelo client, which calls back
		/// when the server's answer arrives over the network.
		/// </summary>
		public void request(string route, JsonObject msg, Action<JsonObject> action)
		{
			Console.WriteLine("pomelo request " + route + " " + Text(msg));
			JsonObject reply = NextReply(route);
			answeredRoutes.Add(route);
			if (action != null)
				action(reply);
			DeliverPushes();
		}

		public void on(string eventName, Action<JsonObject> action)
		{
			List<Action<JsonObject>> list;
			if (!handlers.TryGetValue(eventName, out list))
			{
				list = new List<Action<JsonObject>>();
				handlers[eventName] = list;
			}
			list.Add(action);
			DeliverPushes();
		}

		/// <summary>
		/// Only the event handlers are dropped: no connection was ever opened, and later requests
		/// are still answered from the file.
		/// </summary>
		public void disconnect()
		{
			Console.WriteLine("pomelo disconnect " + host + ":" + port);
			handlers.Clear();
		}

		JsonObject NextReply(string route)
		{
			List<JsonObject> list;
			if (route == null || !replies.TryGetValue(route, out list) || list.Count == 0)
				return new JsonObject { { "code", 500L }, { "msg", "no reply for " + route } };
			int used;
			repliesUsed.TryGetValue(route, out used);
			repliesUsed[route] = used + 1;
			return Copy(list[Math.Min(used, list.Count - 1)]);
		}

		// Each push goes, in file order, once its route has a handler and its "after" request has been answered.
		void DeliverPushes()
		{
			foreach (Push push in pushes.ToArray())
			{
				if (push.delivered || (push.after != null && !answeredRoutes.Contains(push.after)))
					continue;
				List<Action<JsonObject>> list;
				if (!handlers.TryGetValue(push.route, out list) || list.Count == 0)
					continue;
				push.delivered = true;
				Console.WriteLine("pomelo push " + push.route + " " + Text(push.body));
				foreach (Action<JsonObject> handler in list.ToArray())
					if (handler != null)
						handler(Copy(push.body));
			}
		}

		void ReadReplies(string path)
		{
			if (string.IsNullOrEmpty(path))
				return;
			if (!File.Exists(path))
			{
				Console.WriteLine("pomelo: reply file " + path + " not found; every request gets an error reply");
				return;
			}
			JsonObject file = SimpleJson.SimpleJson.DeserializeObject(File.ReadAllText(path)) as JsonObject;
			if (file == null)
				throw new InvalidDataException(path + ": the reply file is not a JSON object");

			object value;
			if (file.TryGetValue("handshake", out value) && value != null)
				handshake = AsObject(value, path, "handshake");

			if (file.TryGetValue("requests", out value) && value != null)
			{
				foreach (KeyValuePair<string, object> entry in AsObject(value, path, "requests"))
				{
					List<JsonObject> list = new List<JsonObject>();
					JsonArray many = entry.Value as JsonArray;
					if (many != null)
					{
						foreach (object reply in many)
							list.Add(AsObject(reply, path, "requests." + entry.Key));
					}
					else
					{
						list.Add(AsObject(entry.Value, path, "requests." + entry.Key));
					}
					replies[entry.Key] = list;
				}
			}

			if (file.TryGetValue("pushes", out value) && value != null)
			{
				JsonArray list = value as JsonArray;
				if (list == null)
					throw new InvalidDataException(path + ": \"pushes\" is not a list");
				foreach (object item in list)
				{
					JsonObject entry = AsObject(item, path, "pushes");
					Push push = new Push();
					object field;
					if (!entry.TryGetValue("route", out field) || !(field is string))
						throw new InvalidDataException(path + ": a push has no \"route\"");
					push.route = (string)field;
					if (entry.TryGetValue("after", out field) && field != null)
						push.after = field.ToString();
					if (entry.TryGetValue("body", out field) && field != null)
						push.body = AsObject(field, path, "pushes." + push.route + ".body");
					else
						push.body = new JsonObject();
					pushes.Add(push);
				}
			}
		}

		static JsonObject AsObject(object value, string path, string where)
		{
			JsonObject obj = value as JsonObject;
			if (obj == null)
				throw new InvalidDataException(path + ": " + where + " is not a JSON object");
			return obj;
		}

		static JsonObject Copy(JsonObject obj)
		{
			return SimpleJson.SimpleJson.DeserializeObject<JsonObject>(obj.ToString());
		}

		static string Text(JsonObject msg)
		{
			return msg == null ? "null" : msg.ToString();
		}
	}
}
