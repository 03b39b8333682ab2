/*
 * Builds a fixed-size dialog with a user name box, a masked password box and OK and Cancel
 * buttons, with all captions read through ResourceService. Each button carries its DialogResult,
 * and Enter and Esc press OK and Cancel through AcceptButton and CancelButton, while UserName and
 * Password hand back the boxes' current text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ICSharpCode.Core;

namespace DorbeVo.DataDictionary
{
	/// <summary>
	/// Asks for the user name and password of a protected dictionary.
	/// </summary>
	public class LoginForm : Form
	{
		private TextBox userNameTextBox;
		private TextBox passwordTextBox;

		/// <summary>
		/// Every control sits at a fixed pixel position inside the 300 by 110 client area, so
		/// longer captions or a changed ClientSize may need new Locations.
		/// </summary>
		public LoginForm()
		{
			Text = ResourceService.GetString("DorbeVo.DataDictionary.Login.Title");
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = false;
			MaximizeBox = false;
			ClientSize = new Size(300, 110);

			Label userLabel = new Label { Text = ResourceService.GetString("DorbeVo.DataDictionary.Login.User"), Location = new Point(10, 13), AutoSize = true };
			userNameTextBox = new TextBox { Name = "userNameTextBox", Location = new Point(100, 10), Width = 190 };
			Label passwordLabel = new Label { Text = ResourceService.GetString("DorbeVo.DataDictionary.Login.Password"), Location = new Point(10, 43), AutoSize = true };
			// UseSystemPasswordChar only masks what is shown; Password still returns the plain
			// typed text.
			passwordTextBox = new TextBox { Name = "passwordTextBox", Location = new Point(100, 40), Width = 190, UseSystemPasswordChar = true };
			// Setting DialogResult on the button closes the form with that result on a click, so
			// no click handler is needed.
			Button okButton = new Button { Text = ResourceService.GetString("Global.OKButtonText"), DialogResult = DialogResult.OK, Location = new Point(134, 75) };
			Button cancelButton = new Button { Text = ResourceService.GetString("Global.CancelButtonText"), DialogResult = DialogResult.Cancel, Location = new Point(215, 75) };
			Controls.AddRange(new Control[] { userLabel, userNameTextBox, passwordLabel, passwordTextBox, okButton, cancelButton });
			AcceptButton = okButton;
			CancelButton = cancelButton;
		}

		public string UserName
		{
			// Returns the text exactly as typed, untrimmed, and empty when nothing was entered.
			get { return userNameTextBox.Text; }
		}

		public string Password
		{
			get { return passwordTextBox.Text; }
		}
	}
}
