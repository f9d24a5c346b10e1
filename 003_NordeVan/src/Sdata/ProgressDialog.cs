using System;
using System.Drawing;
using System.Windows.Forms;

namespace NordeVan.Sdata
{
	/// <summary>
	/// Modeless window shown while the add-in works on the UI thread. Each Set*Message paints at
	/// once and pumps the message queue, so the Cancel button (btnCancel) can set Aborted.
	/// Controls: lblMessage, btnCancel.
	/// </summary>
	public class ProgressDialog : Form
	{
		private Label lblMessage;
		private Button btnCancel;

		public bool Aborted { get; private set; }

		public ProgressDialog()
		{
			lblMessage = new Label { Name = "lblMessage", Location = new Point(12, 15), Size = new Size(300, 40), Text = "Please wait..." };
			btnCancel = new Button { Name = "btnCancel", Location = new Point(237, 60), Size = new Size(75, 23), Text = "Cancel" };
			if (NordeVanStrings.instance != null)
			{
				btnCancel.Text = NordeVanStrings.Get("formCancel");
				Text = NordeVanStrings.Get("addinTitle");
			}
			btnCancel.Click += (s, e) => { Aborted = true; lblMessage.Text = "Cancelling..."; };
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ControlBox = false;
			ShowInTaskbar = false;
			ClientSize = new Size(324, 95);
			Controls.Add(lblMessage);
			Controls.Add(btnCancel);
		}

		public void SetFetchingMessage(FetchMode mode)
		{
			SetMessage(mode == FetchMode.proto ? "Loading the fields and the layout..." : "Fetching data from the server...");
		}

		public void SetLoadingRowsMessage(int rowCount)
		{
			SetMessage("Loading " + rowCount + " rows...");
		}

		public void SetFillingDocumentMessage()
		{
			SetMessage("Filling the document...");
		}

		private void SetMessage(string message)
		{
			lblMessage.Text = message;
			Refresh();
			Application.DoEvents();
		}
	}
}
