using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests
{
	//runs the example's Host.exe under Mono in a fresh folder, since the static constructor runs once a process
	public class ProxyTests
	{
		private static readonly string[] Calls = { "GetLogicalNames", "GetInputParameters", "GetOutputParameters", "Draw" };
		private const string Proxy = "9c500fc6fe3e4dd282922f0476169544_Proxy.dll";

		//a fresh folder holding the example's build output, with no proxy yet
		private static string Prepare()
		{
			string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(dir);
			// Four levels up from the test output is the folder holding example, which must
			// already be built as Debug for net48.
			foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "../../../../example/bin/Debug/net48")))
			{
				File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
			}
			// File.Delete ignores a missing file; removing any built proxy forces the first run to
			// compile it.
			File.Delete(Path.Combine(dir, Proxy));
			return dir;
		}

		//runs Host.exe in the folder and returns its exit code and all it wrote
		private static (int, string) Run(string dir)
		{
			ProcessStartInfo start = new ProcessStartInfo("mono", "Host.exe") { WorkingDirectory = dir, RedirectStandardOutput = true, RedirectStandardError = true };
			using (Process process = Process.Start(start))
			{
				string error = process.StandardError.ReadToEndAsync().Result;
				string output = process.StandardOutput.ReadToEnd() + error;
				process.WaitForExit();
				return (process.ExitCode, output);
			}
		}

		//each of the four calls printed its line, with the word added to a changed template
		private static void AssertAnswered(string output, string word)
		{
			foreach (string call in Calls)
			{
				Assert.Contains(call + word + ": Bordstein_mit_Fase_und_Betonmulde 9c500fc6fe3e4dd282922f0476169544.xaml 10.5.604.0", output);
			}
		}

		[Fact]
		public void FirstLoadCompilesTheProxyAndForwardsEachCall()
		{
			string dir = Prepare();
			(int code, string output) = Run(dir);
			Assert.Equal(0, code);
			Assert.True(File.Exists(Path.Combine(dir, Proxy)));
			AssertAnswered(output, "");
		}

		[Fact]
		public void ProxyIsRebuiltOnlyWhenTheTemplateIsNewer()
		{
			string dir = Prepare();
			Run(dir);
			string template = Path.Combine(dir, "ProxyDllTemplate.tpl");
			// Adds " changed" to each line the template prints, so the output shows whether the
			// proxy was rebuilt.
			File.WriteAllText(template, File.ReadAllText(template).Replace("call + \": ", "call + \" changed: "));
			DateTime proxyTime = File.GetLastWriteTime(Path.Combine(dir, Proxy));
			// Template older than the proxy: the existing proxy is kept and still prints the
			// unchanged lines.
			File.SetLastWriteTime(template, proxyTime.AddHours(-1));
			AssertAnswered(Run(dir).Item2, "");
			// Template newer than the proxy: the proxy is recompiled, so the changed lines appear.
			File.SetLastWriteTime(template, proxyTime.AddHours(1));
			AssertAnswered(Run(dir).Item2, " changed");
		}

		[Fact]
		public void ProxyIsReusedWithoutATemplate()
		{
			string dir = Prepare();
			Run(dir);
			// With the template gone, the proxy compiled by the first run is loaded as it is.
			File.Delete(Path.Combine(dir, "ProxyDllTemplate.tpl"));
			(int code, string output) = Run(dir);
			Assert.Equal(0, code);
			AssertAnswered(output, "");
		}

		//a template that does not compile, lacks the class or lacks a method fails the run with its cause
		[Theory]
		[InlineData("namespace", "not C#", "Failed to compile assembly from source!")]
		[InlineData("class %SubassemblyClassName_Proxy%", "class Other", "Failed to load the proxy assembly")]
		[InlineData("void Draw()", "void Drawn()", "MissingMethodException")]
		public void BadTemplateFailsTheRunWithItsCause(string text, string replacement, string cause)
		{
			string dir = Prepare();
			string template = Path.Combine(dir, "ProxyDllTemplate.tpl");
			File.WriteAllText(template, File.ReadAllText(template).Replace(text, replacement));
			(int code, string output) = Run(dir);
			Assert.NotEqual(0, code);
			Assert.Contains(cause, output);
		}
	}
}
