using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the game through the host, as a user would: a fresh start, then commands.</summary>
static class Play
{
	/// <summary>A fresh start of the program in English.</summary>
	public static void Start()
	{
		CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-US");
		Host.Start();
	}

	/// <summary>Saved gold and rubies, as a test's own PlayerPrefs give them.</summary>
	public static void Wallet(int gold, int rubies)
	{
		GameManager.Instance().goldCount = gold;
		GameManager.Instance().rubyCount = rubies;
	}

	public static string Run(params string[] commands)
	{
		StringWriter output = new StringWriter();
		foreach (string command in commands) Host.Run(command, output);
		return output.ToString();
	}

	public static string Show(string path) { return Run("show " + path); }

	public static string Text(string path) { return Host.Objects(path).First().GetComponent<UILabel>().text; }

	public static bool Active(string path) { return Host.Objects(path).Any(); }
}
