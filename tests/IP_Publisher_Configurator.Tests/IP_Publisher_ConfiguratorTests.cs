using System;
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
		private string previousFolder;
		private IP_Publisher_Configurator form;

		[SetUp]
		public void SetUp()
		{
			previousFolder = Directory.GetCurrentDirectory();
			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(folder);
			Directory.SetCurrentDirectory(folder);
			form = new IP_Publisher_Configurator();
		}

		[TearDown]
		public void TearDown()
		{
			form.Dispose();
			string folder = Directory.GetCurrentDirectory();
			Directory.SetCurrentDirectory(previousFolder);
			Directory.Delete(folder, true);
		}

		private static object Field(Form form, string name)
		{
			return typeof(IP_Publisher_Configurator).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		private static void Click(Form form, string handler)
		{
			typeof(IP_Publisher_Configurator).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
		}

		#region Save Settings
		[Test]
		public void SaveSettingsWritesEveryField()
		{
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
			config.Load("IP Publisher.exe.config");
			for (int i = 0; i < fields.GetLength(0); i++)
			{
				Assert.AreEqual(fields[i, 2], Setting(config, fields[i, 1]), fields[i, 1]);
			}
			Assert.AreEqual("120", Setting(config, "Frequency"));
			Assert.AreEqual("86400", Setting(config, "StillRunningFrequency"));
			Assert.AreEqual("true", Setting(config, "ReportErrors"));
		}

		private static string Setting(XmlDocument config, string key)
		{
			return config.SelectSingleNode("/configuration/appSettings/add[@key='" + key + "']/@value").Value;
		}
		#endregion
	}
}
