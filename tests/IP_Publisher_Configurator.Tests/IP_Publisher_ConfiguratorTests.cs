/*
 * Tests the configurator form by setting its private controls through reflection, invoking its
 * private handlers and Main, then checking the saved XML or the text shown on the form. SetUp
 * moves the process into a new temporary folder before building the form, so every relative
 * .config path and the tracert lookup resolve there; TearDown leaves and deletes that folder. Load
 * tests write a config first, then either run Main until an Idle handler closes the form or run
 * LoadSettings in a second AppDomain bound to that file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using NUnit.Framework;

namespace IP_Publisher_NS.Tests
{
	// Runs the form's own handlers in a fresh working folder, where the program reads and writes its .config files.
	[TestFixture]
	public class IP_Publisher_ConfiguratorTests
	{
		/// <summary>
		/// Restored in TearDown before the temporary folder is deleted.
		/// </summary>
		private string previousFolder;
		/// <summary>
		/// Built only after the folder change, so its relative file paths point into the temporary
		/// folder.
		/// </summary>
		private IP_Publisher_Configurator form;

		[SetUp]
		public void SetUp()
		{
			previousFolder = Directory.GetCurrentDirectory();
			// A random name keeps each test's config files apart from every other run.
			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(folder);
			Directory.SetCurrentDirectory(folder);
			form = new IP_Publisher_Configurator();
		}

		[TearDown]
		public void TearDown()
		{
			// The form is disposed before its folder is removed.
			form.Dispose();
			string folder = Directory.GetCurrentDirectory();
			Directory.SetCurrentDirectory(previousFolder);
			Directory.Delete(folder, true);
		}

		/// <summary>
		/// GetField returns null for an unknown name, so a mistyped field name fails here with a
		/// NullReferenceException.
		/// </summary>
		private static object Field(Form form, string name)
		{
			return typeof(IP_Publisher_Configurator).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		private static void Click(Form form, string handler)
		{
			// Passes a null sender and EventArgs.Empty, as the handler would receive them from a
			// click; an exception inside the handler arrives wrapped in TargetInvocationException.
			typeof(IP_Publisher_Configurator).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
		}

		#region Save Settings
		[Test]
		public void SaveSettingsWritesEveryField()
		{
			// Each row holds the control field, the appSettings key it is saved under, and a
			// value. The subject's quote, angle brackets and ampersand must come back unchanged
			// after XML escaping, as must the regex's backslashes.
			string[,] fields = {
				{ "txtRecipientEmailAddress", "RecipientEmailAddress", "to@example.org" },
				{ "txtSenderEmailAddress", "SenderEmailAddress", "from@example.org" },
				{ "txtSenderSMTP", "SenderSMTP", "smtp.example.org" },
				{ "txtSubject", "Subject", "IP \"home\" <new> & more" },
				{ "cmbIPDeterminationMethod", "IPDeterminationMethod", "Tracert" },
				{ "txtTracertRegularExpression", "TracertRegularExpression", @"\((\d+\.\d+\.\d+\.\d+)\)" },
				{ "txtTracertArguments", "TracertArguments", "-h 1 127.0.0.1" } };
			for (int i = 0; i < fields.GetLength(0); i++)
			{
				((Control)Field(form, fields[i, 0])).Text = fields[i, 2];
			}
			((NumericUpDown)Field(form, "nudCheckFrequency")).Value = 120;
			((NumericUpDown)Field(form, "nudStillRunningFrequency")).Value = 86400;
			((CheckBox)Field(form, "checkReportErrors")).Checked = true;

			Click(form, "btnSaveSettings_Click");

			XmlDocument config = new XmlDocument();
			// The form saves into the other program's config file, not its own.
			config.Load("IP Publisher.exe.config");
			for (int i = 0; i < fields.GetLength(0); i++)
			{
				// The key is passed as the message, so a failure names the setting that differs.
				Assert.AreEqual(fields[i, 2], Setting(config, fields[i, 1]), fields[i, 1]);
			}
			// The frequency box is saved under the key Frequency, and the check box as lower-case
			// true.
			Assert.AreEqual("120", Setting(config, "Frequency"));
			Assert.AreEqual("86400", Setting(config, "StillRunningFrequency"));
			Assert.AreEqual("true", Setting(config, "ReportErrors"));
		}

		private static string Setting(XmlDocument config, string key)
		{
			// If the key is absent, SelectSingleNode returns null and the test fails on .Value.
			return config.SelectSingleNode("/configuration/appSettings/add[@key='" + key + "']/@value").Value;
		}
		#endregion

		#region Load at start
		[Test]
		public void StartCopiesTheSavedSettingsOverTheOldOnes()
		{
			// The two files differ, so a copy between them is detectable.
			File.WriteAllText("IP Publisher Configurator.exe.config", Config("<add key=\"RecipientEmailAddress\" value=\"first@example.org\" />"));
			File.WriteAllText("IP Publisher.exe.config", Config("<add key=\"RecipientEmailAddress\" value=\"second@example.org\" />"));
			// Idle fires once Main's message loop is running; the handler closes the form so Main
			// returns.
			Application.Idle += CloseShownForm;
			typeof(IP_Publisher_Configurator).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
			// Only checks that the two files end up identical.
			Assert.AreEqual(File.ReadAllText("IP Publisher.exe.config"), File.ReadAllText("IP Publisher Configurator.exe.config"));
		}

		private static void CloseShownForm(object sender, EventArgs e)
		{
			// Idle is a static event, so the handler removes itself before it can run again in
			// this or a later test.
			Application.Idle -= CloseShownForm;
			Application.OpenForms[0].Close();
		}

		// Windows Forms reads the .config once, when it starts, so the load runs in a domain that reads this one.
		[Test]
		public void LoadFillsTheFieldsFromTheConfigOrTheirFallbacks()
		{
			// hourly is not a number and TracertArguments is absent, so the asserts expect the
			// fallbacks 3600 and an empty string.
			File.WriteAllText("IP Publisher Configurator.exe.config", Config(
				"<add key=\"RecipientEmailAddress\" value=\"second@example.org\" />" +
				"<add key=\"Frequency\" value=\"hourly\" />" +
				"<add key=\"StillRunningFrequency\" value=\"60\" />" +
				"<add key=\"ReportErrors\" value=\"true\" />"));
			AppDomainSetup setup = new AppDomainSetup();
			setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
			// A full path, because the new domain's base directory is not the temporary folder.
			setup.ConfigurationFile = Path.GetFullPath("IP Publisher Configurator.exe.config");
			AppDomain load = AppDomain.CreateDomain("load", null, setup);
			try
			{
				// Results cross the domain boundary through SetData and GetData, not through
				// shared fields.
				load.DoCallBack(LoadAndReadFields);
				Assert.AreEqual("second@example.org", load.GetData("txtRecipientEmailAddress"));
				Assert.AreEqual("", load.GetData("txtTracertArguments"));
				// NumericUpDown.Value is a decimal, so the expected value is the decimal 3600.
				Assert.AreEqual(3600m, load.GetData("nudCheckFrequency"));
				Assert.AreEqual(60m, load.GetData("nudStillRunningFrequency"));
				Assert.AreEqual(true, load.GetData("checkReportErrors"));
			}
			finally
			{
				// Unloaded in finally so a failed assert does not leave the domain loaded.
				AppDomain.Unload(load);
			}
		}

		private static string Config(string settings)
		{
			return "<?xml version=\"1.0\"?><configuration><appSettings>" + settings + "</appSettings></configuration>";
		}

		private static void LoadAndReadFields()
		{
			using (IP_Publisher_Configurator loaded = new IP_Publisher_Configurator())
			{
				typeof(IP_Publisher_Configurator).GetMethod("LoadSettings", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(loaded, null);
				AppDomain.CurrentDomain.SetData("txtRecipientEmailAddress", ((Control)Field(loaded, "txtRecipientEmailAddress")).Text);
				AppDomain.CurrentDomain.SetData("txtTracertArguments", ((Control)Field(loaded, "txtTracertArguments")).Text);
				AppDomain.CurrentDomain.SetData("nudCheckFrequency", ((NumericUpDown)Field(loaded, "nudCheckFrequency")).Value);
				AppDomain.CurrentDomain.SetData("nudStillRunningFrequency", ((NumericUpDown)Field(loaded, "nudStillRunningFrequency")).Value);
				AppDomain.CurrentDomain.SetData("checkReportErrors", ((CheckBox)Field(loaded, "checkReportErrors")).Checked);
			}
		}
		#endregion

		#region Test Settings
		// tracert.exe is the stand-in in stubs/, which must be on PATH.
		[Test]
		public void TestSettingsShowsTheFirstGroupAsTheDetectedIP()
		{
			// The regex's first group picks the address out of the parentheses in the tracert
			// output.
			Assert.AreEqual("127.0.0.1", TestSettings("-h 1 127.0.0.1", @"\((\d+\.\d+\.\d+\.\d+)\)"));
			StringAssert.Contains("traceroute to 127.0.0.1", ((Control)Field(form, "txtTracertOutput")).Text);
		}

		[Test]
		public void TestSettingsReportsNoMatchAndABadExpression()
		{
			Assert.AreEqual("No matches.", TestSettings("-h 1 127.0.0.1", "(not in the output)"));
			// An unclosed parenthesis makes the expression invalid, which the form reports as text
			// beginning with Error.
			StringAssert.StartsWith("Error: ", TestSettings("-h 1 127.0.0.1", "("));
		}

		// This tracert writes more than a pipe holds before the line to match, and gives up after 10 seconds if nothing reads it.
		[Test]
		public void TestSettingsReadsMoreOutputThanThePipeHolds()
		{
			File.WriteAllText("tracert.exe", "#!/bin/bash\nexec timeout 10 bash -c 'for i in $(seq 2000); do echo \" $i  <1 ms  hop-$i.example.org [10.0.0.1]\"; done; echo \"Trace to (127.0.0.9) complete.\"'\n");
			Process.Start("chmod", "+x tracert.exe").WaitForExit();
			string path = Environment.GetEnvironmentVariable("PATH");
			// Putting the current folder first, with the Unix PATH separator, makes this script
			// win over any other tracert.
			Environment.SetEnvironmentVariable("PATH", Directory.GetCurrentDirectory() + ":" + path);
			try
			{
				Assert.AreEqual("127.0.0.9", TestSettings("127.0.0.9", @"\((\d+\.\d+\.\d+\.\d+)\)"));
			}
			finally
			{
				Environment.SetEnvironmentVariable("PATH", path);
			}
		}

		/// <summary>
		/// Sets both inputs, runs the handler, and returns whatever the form placed in txtIP.
		/// </summary>
		private string TestSettings(string arguments, string expression)
		{
			((Control)Field(form, "txtTracertArguments")).Text = arguments;
			((Control)Field(form, "txtTracertRegularExpression")).Text = expression;
			Click(form, "btnTestSettings_Click");
			return ((Control)Field(form, "txtIP")).Text;
		}
		#endregion
	}
}
