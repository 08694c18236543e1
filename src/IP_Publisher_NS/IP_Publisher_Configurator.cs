/*
 * Edits the appSettings file of "IP Publisher" through a form, and lets the user test a tracert
 * regular expression before saving. Main first copies "IP Publisher.exe.config" over the
 * configurator's own config, so that AppSettingsReader in LoadSettings sees the values saved last
 * time. The form's Load event fills each control from its key, or from a fallback when a key is
 * missing or bad. Save writes every control back to "IP Publisher.exe.config", not to the file
 * that was read; the configurator picks up those values only on its next start.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Configuration;
using System.Web.Mail;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace IP_Publisher_NS
{
	public class IP_Publisher_Configurator : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtRecipientEmailAddress;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.CheckBox checkReportErrors;
		private System.Windows.Forms.Button btnSaveSettings;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox txtTracertRegularExpression;
		private System.Windows.Forms.TextBox txtSenderSMTP;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox txtSenderEmailAddress;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox txtTracertArguments;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox txtSubject;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Button btnTestSettings;
		private System.Windows.Forms.TextBox txtIP;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.TextBox txtTracertOutput;
		private System.Windows.Forms.Label label10;
		/// <summary>
		/// The combo box can be edited, and its Text is saved as it is, so a value typed in that is
		/// not in the list is stored too.
		/// </summary>
		private System.Windows.Forms.ComboBox cmbIPDeterminationMethod;
		private System.Windows.Forms.Label label11;
		/// <summary>
		/// Values are in seconds, limited to 1 through 1,000,000,000 by InitializeComponent; the
		/// default 604800 is seven days.
		/// </summary>
		private System.Windows.Forms.NumericUpDown nudStillRunningFrequency;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.NumericUpDown nudCheckFrequency;
		private System.Windows.Forms.Label label2;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#region InitializeComponent
		/// <summary>
		/// The designer defaults here (3600, 604800, "WhatIsMyIP.com") match the fallbacks in
		/// LoadSettings. When no config file exists, LoadSettings changes nothing, so these
		/// defaults, including the tracert arguments text, are what the user sees.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IP_Publisher_Configurator));
			this.label1 = new System.Windows.Forms.Label();
			this.txtRecipientEmailAddress = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.checkReportErrors = new System.Windows.Forms.CheckBox();
			this.btnSaveSettings = new System.Windows.Forms.Button();
			this.txtTracertRegularExpression = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.txtSenderSMTP = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.txtSenderEmailAddress = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.txtTracertArguments = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.txtSubject = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.btnTestSettings = new System.Windows.Forms.Button();
			this.txtIP = new System.Windows.Forms.TextBox();
			this.label9 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.txtTracertOutput = new System.Windows.Forms.TextBox();
			this.label10 = new System.Windows.Forms.Label();
			this.cmbIPDeterminationMethod = new System.Windows.Forms.ComboBox();
			this.label11 = new System.Windows.Forms.Label();
			this.nudStillRunningFrequency = new System.Windows.Forms.NumericUpDown();
			this.label12 = new System.Windows.Forms.Label();
			this.nudCheckFrequency = new System.Windows.Forms.NumericUpDown();
			this.label2 = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudStillRunningFrequency)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudCheckFrequency)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(88, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "Recipient email:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtRecipientEmailAddress
			// 
			this.txtRecipientEmailAddress.Location = new System.Drawing.Point(96, 8);
			this.txtRecipientEmailAddress.Name = "txtRecipientEmailAddress";
			this.txtRecipientEmailAddress.Size = new System.Drawing.Size(120, 20);
			this.txtRecipientEmailAddress.TabIndex = 0;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(224, 8);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(80, 23);
			this.label3.TabIndex = 4;
			this.label3.Text = "Report errors:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// checkReportErrors
			// 
			this.checkReportErrors.Location = new System.Drawing.Point(312, 8);
			this.checkReportErrors.Name = "checkReportErrors";
			this.checkReportErrors.Size = new System.Drawing.Size(16, 24);
			this.checkReportErrors.TabIndex = 1;
			// 
			// btnSaveSettings
			// 
			this.btnSaveSettings.Location = new System.Drawing.Point(128, 260);
			this.btnSaveSettings.Name = "btnSaveSettings";
			this.btnSaveSettings.Size = new System.Drawing.Size(88, 23);
			this.btnSaveSettings.TabIndex = 8;
			this.btnSaveSettings.Text = "Save Settings";
			this.btnSaveSettings.Click += new System.EventHandler(this.btnSaveSettings_Click);
			// 
			// txtTracertRegularExpression
			// 
			this.txtTracertRegularExpression.Location = new System.Drawing.Point(216, 161);
			this.txtTracertRegularExpression.Name = "txtTracertRegularExpression";
			this.txtTracertRegularExpression.Size = new System.Drawing.Size(136, 20);
			this.txtTracertRegularExpression.TabIndex = 6;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 161);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(208, 23);
			this.label4.TabIndex = 10;
			this.label4.Text = "Regular expression for tracert match:";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtSenderSMTP
			// 
			this.txtSenderSMTP.Location = new System.Drawing.Point(264, 40);
			this.txtSenderSMTP.Name = "txtSenderSMTP";
			this.txtSenderSMTP.Size = new System.Drawing.Size(88, 20);
			this.txtSenderSMTP.TabIndex = 3;
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(224, 40);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(48, 23);
			this.label5.TabIndex = 13;
			this.label5.Text = "SMTP:";
			this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtSenderEmailAddress
			// 
			this.txtSenderEmailAddress.Location = new System.Drawing.Point(96, 40);
			this.txtSenderEmailAddress.Name = "txtSenderEmailAddress";
			this.txtSenderEmailAddress.Size = new System.Drawing.Size(120, 20);
			this.txtSenderEmailAddress.TabIndex = 2;
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(8, 40);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(80, 23);
			this.label6.TabIndex = 15;
			this.label6.Text = "Sender email:";
			this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtTracertArguments
			// 
			this.txtTracertArguments.Location = new System.Drawing.Point(216, 129);
			this.txtTracertArguments.Name = "txtTracertArguments";
			this.txtTracertArguments.Size = new System.Drawing.Size(136, 20);
			this.txtTracertArguments.TabIndex = 5;
			this.txtTracertArguments.Text = "-h 5 -w 5000 cnn.com";
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(8, 129);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(120, 23);
			this.label7.TabIndex = 17;
			this.label7.Text = "Arguments for tracert:";
			this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtSubject
			// 
			this.txtSubject.Location = new System.Drawing.Point(128, 72);
			this.txtSubject.Name = "txtSubject";
			this.txtSubject.Size = new System.Drawing.Size(224, 20);
			this.txtSubject.TabIndex = 4;
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(8, 72);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(120, 23);
			this.label8.TabIndex = 19;
			this.label8.Text = "Email subject line:";
			this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// btnTestSettings
			// 
			this.btnTestSettings.Location = new System.Drawing.Point(8, 24);
			this.btnTestSettings.Name = "btnTestSettings";
			this.btnTestSettings.Size = new System.Drawing.Size(88, 23);
			this.btnTestSettings.TabIndex = 0;
			this.btnTestSettings.Text = "Test Settings";
			this.btnTestSettings.Click += new System.EventHandler(this.btnTestSettings_Click);
			// 
			// txtIP
			// 
			this.txtIP.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtIP.Location = new System.Drawing.Point(184, 24);
			this.txtIP.Name = "txtIP";
			this.txtIP.ReadOnly = true;
			this.txtIP.Size = new System.Drawing.Size(152, 20);
			this.txtIP.TabIndex = 1;
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(112, 24);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(72, 23);
			this.label9.TabIndex = 23;
			this.label9.Text = "Detected IP:";
			this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.Add(this.txtTracertOutput);
			this.groupBox1.Controls.Add(this.txtIP);
			this.groupBox1.Controls.Add(this.btnTestSettings);
			this.groupBox1.Controls.Add(this.label9);
			this.groupBox1.Controls.Add(this.label10);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(8, 299);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(344, 178);
			this.groupBox1.TabIndex = 24;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Test Regular Expression Against Tracert Output";
			// 
			// txtTracertOutput
			// 
			this.txtTracertOutput.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtTracertOutput.Location = new System.Drawing.Point(8, 72);
			this.txtTracertOutput.Multiline = true;
			this.txtTracertOutput.Name = "txtTracertOutput";
			this.txtTracertOutput.ReadOnly = true;
			this.txtTracertOutput.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtTracertOutput.Size = new System.Drawing.Size(328, 98);
			this.txtTracertOutput.TabIndex = 24;
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(68, 48);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(208, 23);
			this.label10.TabIndex = 25;
			this.label10.Text = "Tracert Output";
			this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// cmbIPDeterminationMethod
			// 
			this.cmbIPDeterminationMethod.FormattingEnabled = true;
			this.cmbIPDeterminationMethod.Items.AddRange(new object[] {
            "Tracert",
            "WhatIsMyIP.com",
            "WhatIsMyIPAddress.com",
            "ShowMyIP.com"});
			this.cmbIPDeterminationMethod.Location = new System.Drawing.Point(216, 102);
			this.cmbIPDeterminationMethod.Name = "cmbIPDeterminationMethod";
			this.cmbIPDeterminationMethod.Size = new System.Drawing.Size(136, 21);
			this.cmbIPDeterminationMethod.TabIndex = 25;
			this.cmbIPDeterminationMethod.Text = "WhatIsMyIP.com";
			// 
			// label11
			// 
			this.label11.Location = new System.Drawing.Point(8, 100);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(160, 23);
			this.label11.TabIndex = 26;
			this.label11.Text = "IP Determination Method:";
			this.label11.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// nudStillRunningFrequency
			// 
			this.nudStillRunningFrequency.Location = new System.Drawing.Point(272, 229);
			this.nudStillRunningFrequency.Maximum = new decimal(new int[] {
            1000000000,
            0,
            0,
            0});
			this.nudStillRunningFrequency.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.nudStillRunningFrequency.Name = "nudStillRunningFrequency";
			this.nudStillRunningFrequency.Size = new System.Drawing.Size(80, 20);
			this.nudStillRunningFrequency.TabIndex = 32;
			this.nudStillRunningFrequency.Value = new decimal(new int[] {
            604800,
            0,
            0,
            0});
			// 
			// label12
			// 
			this.label12.Location = new System.Drawing.Point(8, 229);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(264, 23);
			this.label12.TabIndex = 31;
			this.label12.Text = "\"Still running\" frequency (in seconds):";
			this.label12.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// nudCheckFrequency
			// 
			this.nudCheckFrequency.Location = new System.Drawing.Point(272, 195);
			this.nudCheckFrequency.Maximum = new decimal(new int[] {
            1000000000,
            0,
            0,
            0});
			this.nudCheckFrequency.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.nudCheckFrequency.Name = "nudCheckFrequency";
			this.nudCheckFrequency.Size = new System.Drawing.Size(80, 20);
			this.nudCheckFrequency.TabIndex = 30;
			this.nudCheckFrequency.Value = new decimal(new int[] {
            3600,
            0,
            0,
            0});
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 195);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(264, 23);
			this.label2.TabIndex = 29;
			this.label2.Text = "Check frequency (in seconds):";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// IP_Publisher_Configurator
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(360, 490);
			this.Controls.Add(this.nudStillRunningFrequency);
			this.Controls.Add(this.label12);
			this.Controls.Add(this.nudCheckFrequency);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label11);
			this.Controls.Add(this.cmbIPDeterminationMethod);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.txtSubject);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.txtTracertArguments);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.txtSenderEmailAddress);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.txtSenderSMTP);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.txtTracertRegularExpression);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.btnSaveSettings);
			this.Controls.Add(this.checkReportErrors);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.txtRecipientEmailAddress);
			this.Controls.Add(this.label1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(368, 450);
			this.Name = "IP_Publisher_Configurator";
			this.Text = "IP Publisher Configurator";
			this.Load += new System.EventHandler(this.IP_Publisher_Configurator_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudStillRunningFrequency)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudCheckFrequency)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Constructor
		public IP_Publisher_Configurator()
		{
			InitializeComponent();
		}
		#endregion

		#region Main
		/// <summary>
		/// Both file names are relative, so they resolve against the current working directory, not
		/// against the folder of the executable.
		/// </summary>
		[STAThread]
		static void Main()
		{
			// Upgrade the previously installed version file in case this is an upgrade.
			if (File.Exists("IP Publisher.exe.config"))
			{
				try
				{
					// The copy must finish before Application.Run, because the reader built in
					// LoadSettings reads the configurator's own .config file. A failed copy is
					// ignored, and the older file is used.
					File.Copy("IP Publisher.exe.config","IP Publisher Configurator.exe.config",true);
				}
				catch
				{
				}
			}
			Application.Run(new IP_Publisher_Configurator());
		}
		#endregion

		#region LoadSettings
		/// <summary>
		/// Each key has its own try block, so a missing or malformed key resets only that control
		/// to its fallback, and the other keys still load.
		/// </summary>
		private void LoadSettings()
		{
			// Load the most recent installed version file for this app.
			if (File.Exists("IP Publisher Configurator.exe.config"))
			{
				AppSettingsReader reader = new AppSettingsReader();
				if (reader != null)
				{
					try
					{
						txtRecipientEmailAddress.Text = (string)reader.GetValue("RecipientEmailAddress",typeof(string));
					}
					catch
					{
						txtRecipientEmailAddress.Text = "";
					}
					try
					{
						txtSenderEmailAddress.Text = (string)reader.GetValue("SenderEmailAddress",typeof(string));
					}
					catch
					{
						txtSenderEmailAddress.Text = "";
					}
					try
					{
						txtSenderSMTP.Text = (string)reader.GetValue("SenderSMTP",typeof(string));
					}
					catch
					{
						txtSenderSMTP.Text = "";
					}
					try
					{
						txtSubject.Text = (string)reader.GetValue("Subject",typeof(string));
					}
					catch
					{
						txtSubject.Text = "";
					}
					try
					{
						cmbIPDeterminationMethod.Text = (string)reader.GetValue("IPDeterminationMethod",typeof(string));
					}
					catch
					{
						cmbIPDeterminationMethod.Text = "WhatIsMyIP.com";
					}
					try
					{
						// A stored value outside the 1 to 1,000,000,000 range makes the
						// NumericUpDown throw, and non-numeric text makes int.Parse throw; both
						// land in the fallback. For example, "0" gives 3600.
						nudCheckFrequency.Value = int.Parse((string)reader.GetValue("Frequency",typeof(string)));
					}
					catch
					{
						nudCheckFrequency.Value = 3600;
					}
					try
					{
						nudStillRunningFrequency.Value = int.Parse((string)reader.GetValue("StillRunningFrequency",typeof(string)));
					}
					catch
					{
						nudStillRunningFrequency.Value = 7*24*60*60;
					}
					try
					{
						// Only the exact lowercase string "true" checks the box; "True" unchecks
						// it. SaveSettings writes lowercase "true"/"false", so a saved value loads
						// back the same way.
						checkReportErrors.CheckState = ((string)reader.GetValue("ReportErrors",typeof(string)) == "true" ? System.Windows.Forms.CheckState.Checked : System.Windows.Forms.CheckState.Unchecked);
					}
					catch
					{
						checkReportErrors.CheckState = System.Windows.Forms.CheckState.Unchecked;
					}
					try
					{
						txtTracertRegularExpression.Text = (string)reader.GetValue("TracertRegularExpression",typeof(string));
					}
					catch
					{
						txtTracertRegularExpression.Text = "";
					}
					try
					{
						txtTracertArguments.Text = (string)reader.GetValue("TracertArguments",typeof(string));
					}
					catch
					{
						txtTracertArguments.Text = "";
					}
				}
			}
		}
		#endregion

		#region SaveSettings
		/// <summary>
		/// Replaces &lt;, &gt;, &amp;, " and ' with entities, so that user text can be pasted
		/// inside a double-quoted attribute written with WriteRaw.
		/// </summary>
		private static string XmlAttributeValue(string value)
		{
			return System.Security.SecurityElement.Escape(value);
		}

		private void SaveSettings()
		{
			// Creates or overwrites the publisher's file, not the configurator's own; the next run
			// of Main copies it across.
			XmlTextWriter writer = new XmlTextWriter("IP Publisher.exe.config",System.Text.Encoding.UTF8);
			writer.Formatting = Formatting.Indented;
			writer.Indentation = 1;
			writer.IndentChar = ' ';
			writer.WriteStartDocument();
			writer.WriteStartElement("configuration");
			writer.WriteStartElement("appSettings");
			writer.WriteComment(" RecipientEmailAddress specifies the email address to which messages should be sent.");
			// WriteRaw skips the writer's own escaping, so each text value passes through
			// XmlAttributeValue first. The embedded "\r\n  " keeps each <add> line aligned with
			// the indented comments.
			writer.WriteRaw("\r\n  <add key=\"RecipientEmailAddress\" value=\"" + XmlAttributeValue(txtRecipientEmailAddress.Text) + "\" />\r\n  ");
			writer.WriteComment(" SenderEmailAddress specifies the email address from which messages should be sent.");
			writer.WriteRaw("\r\n  <add key=\"SenderEmailAddress\" value=\"" + XmlAttributeValue(txtSenderEmailAddress.Text) + "\" />\r\n  ");
			writer.WriteComment(" SenderSMTP specifies the SMTP server to use for sending messages.");
			writer.WriteRaw("\r\n  <add key=\"SenderSMTP\" value=\"" + XmlAttributeValue(txtSenderSMTP.Text) + "\" />\r\n  ");
			writer.WriteComment(" Subject specifies the beginning of the subject line of email messages sent from IP Publisher.");
			writer.WriteRaw("\r\n  <add key=\"Subject\" value=\"" + XmlAttributeValue(txtSubject.Text) + "\" />\r\n  ");
			writer.WriteComment(" The method of determining the IP address.");
			writer.WriteRaw("\r\n  <add key=\"IPDeterminationMethod\" value=\"" + XmlAttributeValue(cmbIPDeterminationMethod.Text) + "\" />\r\n  ");
			writer.WriteComment(" Frequency specifies the frequency, in seconds, for checking and reporting the current IP address.");
			// The NumericUpDown values are decimals without fractions, written straight in;
			// LoadSettings parses them back with int.Parse.
			writer.WriteRaw("\r\n  <add key=\"Frequency\" value=\"" + nudCheckFrequency.Value + "\" />\r\n  ");
			writer.WriteComment(" StillRunningFrequency specifies the frequency, in seconds, for reporting the current IP address if it hasn't changed but hasn't been reported in a while.");
			writer.WriteRaw("\r\n  <add key=\"StillRunningFrequency\" value=\"" + nudStillRunningFrequency.Value + "\" />\r\n  ");
			writer.WriteComment(" ReportErrors specifies whether messages that don't match the RegExp should be reported as errors.");
			writer.WriteRaw("\r\n  <add key=\"ReportErrors\" value=\"" + (checkReportErrors.CheckState == System.Windows.Forms.CheckState.Checked ? "true" : "false") + "\" />\r\n  ");
			writer.WriteComment(" TracertRegularExpression specifies the regular expression string to use to fetch the IP address from tracert output.");
			writer.WriteRaw("\r\n  <add key=\"TracertRegularExpression\" value=\"" + XmlAttributeValue(txtTracertRegularExpression.Text) + "\" />\r\n  ");
			writer.WriteComment(" TracertArguments specifies the arguments to pass to tracert.");
			writer.WriteRaw("\r\n  <add key=\"TracertArguments\" value=\"" + XmlAttributeValue(txtTracertArguments.Text) + "\" />\r\n  ");
			// The first call closes appSettings and the second closes configuration; Close then
			// flushes the file.
			writer.WriteEndElement();
			writer.WriteEndElement();
			writer.Close();
		}
		#endregion

		#region EventHandlers
		private void btnSaveSettings_Click(object sender, System.EventArgs e)
		{
			SaveSettings();
		}

		private void IP_Publisher_Configurator_Load(object sender, System.EventArgs e)
		{
			// Runs after InitializeComponent has built the controls and before the form is first
			// shown.
			LoadSettings();
		}

		/// <summary>
		/// Runs tracert synchronously on the UI thread, so the form stops responding until tracert
		/// exits.
		/// </summary>
		private void btnTestSettings_Click(object sender, System.EventArgs e)
		{
			Process p = new Process();
			p.StartInfo.FileName = "tracert.exe";
			p.StartInfo.Arguments = txtTracertArguments.Text;
			p.StartInfo.UseShellExecute = false;
			p.StartInfo.RedirectStandardOutput = true;
			p.StartInfo.CreateNoWindow = true;
			txtIP.Text = "Testing...";
			// Forces "Testing..." to paint before the blocking run starts.
			txtIP.Refresh();
			p.Start();
			StreamReader output = p.StandardOutput;
			string tracertOutput = "";
			while (!output.EndOfStream)
			{
				// ReadLine removes line breaks, so the lines are joined with no separator; the
				// regular expression must match this joined text, not the line-by-line output.
				tracertOutput += output.ReadLine();
			}
			// Waits only after standard output has been read to the end, so tracert can't stall on
			// a full output pipe while this method waits.
			p.WaitForExit();
			txtTracertOutput.Text = tracertOutput;
			try
			{
				// An invalid pattern throws here and is shown through the catch below.
				Regex regex = new Regex(txtTracertRegularExpression.Text);
				Match matches = regex.Match(tracertOutput);
				// Group 1 is the first capturing group, so a pattern with no capturing group takes
				// the "No matches." branch. A group that exists but did not take part gives an
				// empty string.
				if (matches.Groups.Count < 2)
				{
					txtIP.Text = "No matches.";
				}
				else
				{
					txtIP.Text = matches.Groups[1].Value;
				}
			}
			catch (System.Exception x)
			{
				txtIP.Text = "Error: " + x.Message;
			}
		}
		#endregion
	}
}
