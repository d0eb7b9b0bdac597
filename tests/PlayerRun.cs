/*
 * Runs the player as its own process (the game keeps its state in statics, as in Unity, so each
 * run starts clean) with a script of commands, and gives back what it printed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

public class PlayerRun
{
	public readonly string Data = Path.Combine(Path.GetTempPath(), "player-test-" + Guid.NewGuid().ToString("N"));
	public string Output { get; private set; } = "";
	readonly string prefs;

	public PlayerRun() : this(null) { }
	/// <summary>A run whose saved data starts with these PlayerPrefs (JSON).</summary>
	public PlayerRun(string prefs)
	{
		this.prefs = prefs;
		if (prefs == null) return;
		Directory.CreateDirectory(Data);
		File.WriteAllText(Path.Combine(Data, "playerprefs.json"), prefs);
	}

	/// <summary>The right answer to the last parental-gate question printed ("parental gate: A + B = ?").</summary>
	public int GateAnswer
	{
		get
		{
			var q = After("parental gate: ").Substring("parental gate: ".Length).Split(" = ?")[0].Split(" + ");
			return int.Parse(q[0]) + int.Parse(q[1]);
		}
	}

	/// <summary>Runs the parts in turn: a first run (with the same PlayerPrefs) up to each parental gate
	/// reads its question, and the right answer is tapped before the next part.</summary>
	public PlayerRun ThroughGates(string[] parts, params string[] args)
	{
		var script = parts[0];
		foreach (var part in parts[1..])
			script += "tap gate_answer_" + new PlayerRun(prefs).Run(script, args).GateAnswer + ";" + part;
		return Run(script, args);
	}
	public PlayerRun ThroughGate(string before, string after, params string[] args) { return ThroughGates(new[] { before, after }, args); }

	public PlayerRun Run(string script, params string[] args)
	{
		var dll = Path.Combine(AppContext.BaseDirectory, "player.dll");
		var psi = new ProcessStartInfo("dotnet", "\"" + dll + "\" --data \"" + Data + "\" " + string.Join(" ", args))
		{ RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
		using (var p = Process.Start(psi))
		{
			p.StandardInput.Write(script.Replace(";", "\n") + "\nquit\n");
			p.StandardInput.Close();
			var err = p.StandardError.ReadToEndAsync();
			Output = p.StandardOutput.ReadToEnd();
			Assert.True(p.WaitForExit(120000), "the player did not finish");
			Output += err.Result;
		}
		Assert.DoesNotContain("exception:", Output);
		return this;
	}

	/// <summary>The output from the last line that contains the marker on.</summary>
	public string After(string marker)
	{
		int i = Output.LastIndexOf(marker, StringComparison.Ordinal);
		Assert.True(i >= 0, "no \"" + marker + "\" in the output:\n" + Output);
		return Output.Substring(i);
	}

	/// <summary>The lines of each "show" screen in turn (what follows it up to the next one).</summary>
	public string[] Screens { get { return Output.Split("\nscreen ").Skip(1).ToArray(); } }
	public string LastScreen { get { return Screens.Last(); } }

	public void InOrder(params string[] lines)
	{
		int at = 0;
		foreach (var l in lines)
		{
			int i = Output.IndexOf(l, at, StringComparison.Ordinal);
			Assert.True(i >= 0, "\"" + l + "\" not found in order in:\n" + Output);
			at = i + l.Length;
		}
	}
}
