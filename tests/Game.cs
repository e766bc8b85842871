using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

// Plays the game from its start, the launcher, as a player would: typed input events in, what the game
// printed out. The server stand-in answers from stubs/Pomelo/start.json with a test's own replies laid over it.
static class Game
{
	// From the start into the city: the login page, the start button, the loading.
	public static readonly string[] IntoCity = { "frames 300", "call InitialUI ButtonStartGameOnClick", "frames 100" };

	static readonly string Checkout = FindCheckout();

	static string FindCheckout()
	{
		for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
			if (Directory.Exists(Path.Combine(dir.FullName, "002_Assets")))
				return dir.FullName;
		throw new DirectoryNotFoundException("the checkout");
	}

	// replies: {"requests": {route: reply or [replies]}, "pushes": [...]}, laid over the start's replies.
	public static string Play(string replies, params string[] input)
	{
		JsonObject start = JsonNode.Parse(File.ReadAllText(Path.Combine(Checkout, "stubs", "Pomelo", "start.json"))).AsObject();
		if (replies != null)
		{
			JsonObject own = JsonNode.Parse(replies).AsObject();
			foreach (var route in own["requests"]?.AsObject().ToList() ?? new())
				start["requests"][route.Key] = route.Value?.DeepClone();
			if (own["pushes"] != null)
				start["pushes"] = own["pushes"].DeepClone();
		}
		string replyFile = Path.GetTempFileName();
		File.WriteAllText(replyFile, start.ToJsonString());
		string configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
		var info = new ProcessStartInfo("dotnet", Path.Combine(Checkout, "launcher", "bin", configuration, "net10.0", "Launcher.dll"))
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
		};
		info.Environment["POMELO_REPLIES"] = replyFile;
		info.Environment["UNITY_PERSISTENT_DATA_PATH"] = Directory.CreateTempSubdirectory().FullName;
		using Process game = Process.Start(info);
		var errors = game.StandardError.ReadToEndAsync();
		foreach (string line in input.Append("quit"))
			game.StandardInput.WriteLine(line);
		game.StandardInput.Close();
		string output = game.StandardOutput.ReadToEnd();
		if (!game.WaitForExit(120000))
			game.Kill();
		return output + errors.Result;
	}
}
