using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using UI.Interfaces.Managers;
using Xunit;

namespace UI.Shell.Tests
{
	// The cursor manager (UI.WpfCore, WPF) does not load under Mono: its lookup is read from its source.
	public class CursorTests
	{
		[Fact]
		public void EveryCursorHasACaseAndEveryCursorFileIsInTheProgramsResources()
		{
			var source = File.ReadAllText(Path.Combine(Path.GetDirectoryName(ThisFile()), "..", "..", "UI.WpfCore", "src", "WpfCore", "Controls", "CursorManager.xaml.cs"));

			// GetCursor throws for a value it has no case for; the callers can pass any member
			var cases = Regex.Matches(source, @"case SaCursors\.(\w+):").Cast<Match>().Select(m => m.Groups[1].Value);
			Assert.Empty(Enum.GetNames(typeof(SaCursors)).Except(cases));

			// each file it loads by a relative pack URI is a resource of the program (the entry assembly)
			var files = Regex.Matches(source, @"GetCursor\(""(Resources/\w+\.cur)""\)").Cast<Match>().Select(m => m.Groups[1].Value.ToLowerInvariant()).ToList();
			Assert.Equal(26, files.Count);
			using (var reader = new ResourceReader(typeof(Bootstrapper).Assembly.GetManifestResourceStream("UI.Shell.g.resources")))
			{
				var resources = reader.Cast<DictionaryEntry>().Select(e => (string)e.Key).ToList();
				Assert.Empty(files.Except(resources));
			}
		}

		private static string ThisFile([CallerFilePath] string path = null) => path;
	}
}
