using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Xunit;

// Plays the game from its start, the launcher, as a player would: typed input events in, what the game
// printed out. The server stand-in answers from stubs/Pomelo/start.json with a test's own replies laid over it.
// A line the launcher does not know is echoed: "-- name" (printed "? -- name") marks a step of a run.
static class Game
{
	// From the start into the city: the login page, the start button, the loading.
	public static readonly string[] IntoCity = { "frames 300", "call InitialUI ButtonStartGameOnClick", "frames 100" };

	/// <summary>
	/// The nearest folder at or above the test binaries that holds 002_Assets. It is found once,
	/// and every path to the stubs and the launcher starts from it.
	/// </summary>
	public static readonly string Checkout = FindCheckout();

	static string FindCheckout()
	{
		for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
			if (Directory.Exists(Path.Combine(dir.FullName, "002_Assets")))
				return dir.FullName;
		throw new DirectoryNotFoundException("the checkout");
	}

	/// <summary>
	/// The file is read afresh on each call, so each caller gets its own tree to change.
	/// </summary>
	static JsonObject Start() => Json(File.ReadAllText(Path.Combine(Checkout, "stubs", "Pomelo", "start.json"))).AsObject();

	// A copy of the start's reply to a route.
	public static JsonNode StartReply(string route) => Start()["requests"][route].DeepClone();

	/// <summary>
	/// Trailing commas are allowed so that hand-written replies may end a list with one.
	/// </summary>
	public static JsonNode Json(string text) => JsonNode.Parse(text, null, new JsonDocumentOptions { AllowTrailingCommas = true });

	// A test's replies: its routes ("route": reply, ...), its pushes, and the start's login reply changed by login.
	public static string Replies(Action<JsonObject> login = null, string routes = "", string pushes = null)
	{
		// routes is the inside of an object, so it is wrapped in braces here; the empty default
		// gives {}.
		JsonObject requests = Json("{" + routes + "}").AsObject();
		if (login != null)
		{
			JsonObject entry = StartReply("connector.entryHandler.entry").AsObject();
			login(entry);
			requests["connector.entryHandler.entry"] = entry;
		}
		JsonObject replies = new JsonObject { ["requests"] = requests };
		if (pushes != null)
			replies["pushes"] = Json(pushes);
		return replies.ToJsonString();
	}

	// Sets the count of a resource in a login reply.
	public static void SetResource(JsonObject login, int rid, long num)
	{
		JsonArray list = login["resource"].AsArray();
		JsonNode row = list.FirstOrDefault(r => (int)r["rid"] == rid);
		if (row == null)
			list.Add(row = new JsonObject { ["rid"] = rid });
		row["num"] = num;
	}

	// The input lines: lines, and lists of them.
	public static string[] Lines(params object[] input)
	{
		// Anything that is not a string must be a list of objects. A string[] passes by array
		// covariance, and nested lists are flattened in order.
		return input.SelectMany(i => i is string line ? new[] { line } : Lines(((IEnumerable<object>)i).ToArray())).ToArray();
	}

	// A marked step: its mark, its input and a print of the screen.
	public static string[] Step(string name, params object[] input) => Lines("-- " + name, input, "screen");

	public static string PlayInCity(string replies, params object[] input) => Play(replies, IntoCity, input);

	// replies: {"requests": {route: reply or [replies]}, "pushes": [...]}, laid over the start's replies.
	public static string Play(string replies, params object[] input)
	{
		JsonObject start = Start();
		if (replies != null)
		{
			JsonObject own = Json(replies).AsObject();
			// ToList copies the entries first. Each value is cloned because a JsonNode can have
			// only one parent. A route's reply replaces the start's reply whole, and pushes
			// replace the start's whole list.
			foreach (var route in own["requests"]?.AsObject().ToList() ?? new())
				start["requests"][route.Key] = route.Value?.DeepClone();
			if (own["pushes"] != null)
				start["pushes"] = own["pushes"].DeepClone();
		}
		string replyFile = Path.GetTempFileName();
		File.WriteAllText(replyFile, start.ToJsonString());
		// The folder above the binaries names the build configuration, so the launcher built in
		// that same configuration is run.
		string configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
		var info = new ProcessStartInfo("dotnet", Path.Combine(Checkout, "launcher", "bin", configuration, "net10.0", "Launcher.dll"))
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
		};
		info.Environment["POMELO_REPLIES"] = replyFile;
		// Each run gets a fresh data folder, so nothing one run saves is seen by the next.
		info.Environment["UNITY_PERSISTENT_DATA_PATH"] = Directory.CreateTempSubdirectory().FullName;
		using Process game = Process.Start(info);
		// Standard error is drained alongside, so a full error pipe cannot stall the game while
		// the input is written and the output is read.
		var errors = game.StandardError.ReadToEndAsync();
		// "quit" ends the game after the input, and closing the input then marks its end.
		foreach (string line in Lines(input).Append("quit"))
			game.StandardInput.WriteLine(line);
		game.StandardInput.Close();
		string output = game.StandardOutput.ReadToEnd();
		if (!game.WaitForExit(120000))
			game.Kill();
		// Errors come after all the output, so they fall into the last marked step's section.
		return output + errors.Result;
	}

	// What was printed in a marked step: from its mark to the next mark.
	public static string Section(string run, string name)
	{
		// The trailing newline keeps "buy" from matching a longer mark. The search for the next
		// mark starts at 1 to skip this one.
		string step = After(run, "? -- " + name + "\n");
		int end = step.IndexOf("? -- ", 1, StringComparison.Ordinal);
		return end < 0 ? step : step.Substring(0, end);
	}

	// What was printed from the first part on.
	public static string After(string text, string part)
	{
		int at = text.IndexOf(part, StringComparison.Ordinal);
		Assert.True(at >= 0, "not printed: " + part);
		return text.Substring(at);
	}

	// What was printed before the first part.
	public static string Before(string text, string part) => text.Substring(0, text.Length - After(text, part).Length);

	/// <summary>
	/// Counts non-overlapping occurrences: "a-b-c" splits on "-" into three pieces, which counts 2.
	/// </summary>
	public static int Count(string text, string part) => text.Split(part).Length - 1;
}
