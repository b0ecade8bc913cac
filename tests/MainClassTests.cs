/*
 * Tests the MakePublic command-line tool by calling MainClass.Main with file, class and member
 * arguments on a temporary copy of this test assembly and capturing its console output. One test
 * makes Sample's private static members public and reads the rewritten file back with Mono.Cecil;
 * the other checks error messages and that files and an existing backup stay unchanged.
 */
using System;
using System.IO;
using System.Linq;
using Mono.Cecil;
using Xunit;

namespace MakePublic.Tests
{
	class Sample
	{
		private static int Twice (int x) { return x * 2; }
		private static int counter = 5;
		private static int Value { get; set; }
	}

	public class MainClassTests
	{
		const string ClassName = "MakePublic.Tests.Sample";

		static string Run (params string[] args)
		{
			var output = new StringWriter();
			// Empty standard input means any console read during Main sees end of input instead of
			// waiting.
			Console.SetIn(new StringReader(""));
			Console.SetOut(output);
			MainClass.Main(args);
			return output.ToString();
		}

		static string CopySample ()
		{
			// A fresh temp directory per call keeps each test's copy separate, so the loaded
			// assembly itself is never rewritten.
			string file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "Sample.dll");
			File.Copy(typeof(Sample).Assembly.Location, file);
			return file;
		}

		[Fact]
		public void MakesMethodFieldAndPropertyPublic ()
		{
			string file = CopySample();
			byte[] original = File.ReadAllBytes(file);
			foreach (var member in new[] { "Twice", "counter", "Value" })
				Assert.Equal("Done", Run(file, ClassName, member).Trim());

			using (var dll = AssemblyDefinition.ReadAssembly(file)) {
				var type = dll.MainModule.GetType(ClassName);
				var method = type.Methods.Single(m => m.Name == "Twice");
				var field = type.Fields.Single(f => f.Name == "counter");
				var property = type.Properties.Single(p => p.Name == "Value");
				Assert.True(method.IsPublic && method.IsStatic);
				Assert.True(field.IsPublic && field.IsStatic);
				// The property's getter and setter are checked as accessor methods.
				Assert.All(new[] { property.GetMethod, property.SetMethod }, m => Assert.True(m.IsPublic && m.IsStatic && m.IsSpecialName));
			}
			// After three runs, the backup still matches the bytes from before the first run.
			Assert.Equal(original, File.ReadAllBytes(file + ".backup"));
		}

		[Fact]
		public void ReportsErrorsAndKeepsFiles ()
		{
			Assert.StartsWith("USAGE:", Run(ClassName, "Twice"));

			string file = CopySample();
			Assert.StartsWith("ERROR: File name", Run(file + ".missing", ClassName, "Twice"));

			byte[] original = File.ReadAllBytes(file);
			Assert.StartsWith("ERROR: Class name", Run(file, "MakePublic.Tests.Missing", "Twice"));
			// A class lookup that fails leaves the file byte-for-byte unchanged.
			Assert.Equal(original, File.ReadAllBytes(file));

			// A backup that already exists is not overwritten by a later successful run.
			File.WriteAllText(file + ".backup", "first");
			Run(file, ClassName, "Twice");
			Assert.Equal("first", File.ReadAllText(file + ".backup"));
		}
	}
}
