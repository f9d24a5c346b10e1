/*
 * Lets the user edit a copy of the session's web server list in a grid bound through a
 * BindingSource, and writes the copy back to the session only on OK. Add and Remove change the
 * copy directly, then reset the bindings so that the grid reads the list again. The grid and the
 * up and down buttons are handed to a reorder helper when the form is built.
 */
using NordeVan.Tools;
using NordeVan.User;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace NordeVan.Connection.Server
{
	/// <summary>
	/// Edits the list of web servers (Session.instance.WebServerUrls) and saves it on OK.
	/// Controls: gridServers (one url column), txtUrl, btnAdd, btnRemove, btnUp, btnDown (ToolStripButtons), btnOk, btnCancel.
	/// </summary>
	public class WebServersForm : Form
	{
		private readonly List<WebServer> servers;
		private readonly BindingSource bindingSource;
		private DataGridView gridServers;
		private TextBox txtUrl;
		private Button btnAdd;
		private Button btnRemove;
		private ToolStrip toolStrip;
		private ToolStripButton btnUp;
		private ToolStripButton btnDown;
		private Button btnOk;
		private Button btnCancel;

		public WebServersForm()
		{
			// Works on a copy: the session's list changes only when the user confirms.
			servers = new List<WebServer>(Session.instance.WebServerUrls);
			// The BindingSource wraps the servers list itself, so changes made to servers reach
			// the grid once ResetBindings(false) is called.
			bindingSource = new BindingSource { DataSource = servers };
			InitializeComponent();
			new DataGridReorder<WebServer>(gridServers, btnUp, btnDown);
		}

		private void btnAdd_Click(object sender, EventArgs e)
		{
			string url;
			try
			{
				url = WebServer.ValidateLocation(txtUrl.Text.Trim());
			}
			catch (UriFormatException)
			{
				// A malformed address is treated like an empty one: focus goes back to the text
				// box and nothing is added.
				url = "";
			}
			if (string.IsNullOrEmpty(url))
			{
				txtUrl.Focus();
				return;
			}
			// Duplicates are matched by the exact url string, so adding a url that is already
			// listed only selects its row and clears the box.
			if (!servers.Exists(s => s.url == url))
			{
				servers.Add(new WebServer(url));
				bindingSource.ResetBindings(false);
			}
			bindingSource.Position = servers.FindIndex(s => s.url == url);
			txtUrl.Text = "";
		}

		private void btnRemove_Click(object sender, EventArgs e)
		{
			// Position is -1 when the list is empty, so this guard skips the removal then.
			if (bindingSource.Position >= 0 && bindingSource.Position < servers.Count)
			{
				servers.RemoveAt(bindingSource.Position);
				bindingSource.ResetBindings(false);
			}
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			// The setter saves the preferences file.
			Session.instance.WebServerUrls = servers;
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// AcceptButton is btnAdd, so pressing Enter in the url box adds the address instead of
		/// confirming the dialog.
		/// </summary>
		private void InitializeComponent()
		{
			toolStrip = new ToolStrip { Dock = DockStyle.None, GripStyle = ToolStripGripStyle.Hidden, Location = new Point(392, 12), Size = new Size(60, 25) };
			btnUp = new ToolStripButton { Name = "btnUp", Text = "\u25B2", ToolTipText = "Up" };
			btnDown = new ToolStripButton { Name = "btnDown", Text = "\u25BC", ToolTipText = "Down" };
			toolStrip.Items.AddRange(new ToolStripItem[] { btnUp, btnDown });
			gridServers = new DataGridView
			{
				Name = "gridServers",
				Location = new Point(12, 40),
				Size = new Size(440, 160),
				AllowUserToAddRows = false,
				AllowUserToDeleteRows = false,
				AllowDrop = true,
				ReadOnly = true,
				RowHeadersVisible = false,
				SelectionMode = DataGridViewSelectionMode.FullRowSelect,
				MultiSelect = false,
				AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
				AutoGenerateColumns = false,
				DataSource = bindingSource,
			};
			gridServers.Columns.Add(new DataGridViewTextBoxColumn { Name = "url", DataPropertyName = "url", HeaderText = "URL" });
			txtUrl = new TextBox { Name = "txtUrl", Location = new Point(12, 210), Size = new Size(278, 20) };
			btnAdd = new Button { Name = "btnAdd", Text = "Add", Location = new Point(296, 208), Size = new Size(75, 23) };
			btnRemove = new Button { Name = "btnRemove", Text = "Remove", Location = new Point(377, 208), Size = new Size(75, 23) };
			btnOk = new Button { Name = "btnOk", Text = NordeVanStrings.Get("formOk"), Location = new Point(296, 245), Size = new Size(75, 23) };
			btnCancel = new Button { Name = "btnCancel", Text = NordeVanStrings.Get("formCancel"), Location = new Point(377, 245), Size = new Size(75, 23), DialogResult = DialogResult.Cancel };
			btnAdd.Click += btnAdd_Click;
			btnRemove.Click += btnRemove_Click;
			btnOk.Click += btnOk_Click;
			AcceptButton = btnAdd;
			CancelButton = btnCancel;
			ClientSize = new Size(464, 280);
			Controls.AddRange(new Control[] { toolStrip, gridServers, txtUrl, btnAdd, btnRemove, btnOk, btnCancel });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Name = "WebServersForm";
			Text = "Servers";
		}
	}
}
