/*
 * A modal dialog for entering or editing one contact's last name, first name and company. A caller
 * sets the three string properties, calls ShowDialog, and reads them back when the result is OK.
 * The properties read and write the text boxes directly, so the form keeps no separate copy. The
 * OK menu item supplies the OK result, and each text box switches the soft input panel on when it
 * gains focus and off when it loses it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;

namespace CEDB
{
	public class AddContactForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem mnuOK;
		private System.Windows.Forms.Label lblLast;
		private System.Windows.Forms.TextBox txtLast;
		private System.Windows.Forms.Label lblFirst;
		private System.Windows.Forms.TextBox txtFirst;
		private System.Windows.Forms.Label lblCompany;
		private System.Windows.Forms.ToolBar toolBar1;
		/// <summary>
		/// Soft input panel; only the GotFocus and LostFocus handlers below change its Enabled
		/// state.
		/// </summary>
		private Microsoft.WindowsCE.Forms.InputPanel sip;
		private System.Windows.Forms.TextBox txtCompany;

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
		
		public string LastName
		{
			get
			{
				return this.txtLast.Text;
			}
			set
			{
				txtLast.Text = value;
			}
		}

		public string FirstName
		{
			get
			{
				return this.txtFirst.Text;
			}
			set
			{
				txtFirst.Text = value;
			}
		}

		public string Company
		{
			get
			{
				return this.txtCompany.Text;
			}
			set
			{
				txtCompany.Text = value;
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.mnuOK = new System.Windows.Forms.MenuItem();
			this.Menu = this.mainMenu1;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Text = "AddContactForm";
			this.AutoScroll = true;
			this.lblLast = new System.Windows.Forms.Label();
			this.txtLast = new System.Windows.Forms.TextBox();
			this.lblFirst = new System.Windows.Forms.Label();
			this.txtFirst = new System.Windows.Forms.TextBox();
			this.lblCompany = new System.Windows.Forms.Label();
			this.txtCompany = new System.Windows.Forms.TextBox();
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.sip = new Microsoft.WindowsCE.Forms.InputPanel();
			//
			// mainMenu1
			//
			this.mainMenu1.MenuItems.Add(this.mnuOK);
			//
			// mnuOK
			//
			this.mnuOK.Text = "OK";
			this.mnuOK.Click += new System.EventHandler(this.mnuOK_Click);
			//
			// lblLast
			//
			this.lblLast.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.lblLast.Location = new System.Drawing.Point(8, 8);
			this.lblLast.Size = new System.Drawing.Size(56, 16);
			this.lblLast.Text = "Last:";
			//
			// txtLast
			//
			this.txtLast.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.txtLast.Location = new System.Drawing.Point(72, 8);
			this.txtLast.Size = new System.Drawing.Size(160, 21);
			this.txtLast.Text = "";
			this.txtLast.LostFocus += new System.EventHandler(this.txtLast_LostFocus);
			this.txtLast.GotFocus += new System.EventHandler(this.txtLast_GotFocus);
			//
			// lblFirst
			//
			this.lblFirst.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.lblFirst.Location = new System.Drawing.Point(8, 32);
			this.lblFirst.Size = new System.Drawing.Size(40, 16);
			this.lblFirst.Text = "First:";
			//
			// txtFirst
			//
			this.txtFirst.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.txtFirst.Location = new System.Drawing.Point(72, 32);
			this.txtFirst.Size = new System.Drawing.Size(160, 21);
			this.txtFirst.Text = "";
			this.txtFirst.LostFocus += new System.EventHandler(this.txtFirst_LostFocus);
			this.txtFirst.GotFocus += new System.EventHandler(this.txtFirst_GotFocus);
			//
			// lblCompany
			//
			this.lblCompany.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.lblCompany.Location = new System.Drawing.Point(8, 56);
			this.lblCompany.Size = new System.Drawing.Size(56, 16);
			this.lblCompany.Text = "Company:";
			//
			// txtCompany
			//
			this.txtCompany.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.txtCompany.Location = new System.Drawing.Point(72, 56);
			this.txtCompany.Size = new System.Drawing.Size(160, 21);
			this.txtCompany.Text = "";
			this.txtCompany.LostFocus += new System.EventHandler(this.txtCompany_LostFocus);
			this.txtCompany.GotFocus += new System.EventHandler(this.txtCompany_GotFocus);
			//
			// AddContactForm
			//
			this.Controls.Add(this.txtCompany);
			this.Controls.Add(this.lblCompany);
			this.Controls.Add(this.txtFirst);
			this.Controls.Add(this.lblFirst);
			this.Controls.Add(this.txtLast);
			this.Controls.Add(this.lblLast);
			this.Controls.Add(this.toolBar1);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.Text = "Contact";
		}
		#endregion
		/// <summary>
		/// InitializeComponent assigns a container to this field; field initializers run before the
		/// constructor body, so this null does not overwrite it.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		
		public AddContactForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		private void mnuOK_Click(object sender, System.EventArgs e)
		{
			// Setting DialogResult on a form shown with ShowDialog closes the form, and this value
			// becomes what ShowDialog returns.
			DialogResult = DialogResult.OK;
		}

		private void txtLast_GotFocus(object sender, System.EventArgs e)
		{
			sip.Enabled = true;
		}

		private void txtLast_LostFocus(object sender, System.EventArgs e)
		{
			sip.Enabled = false;
		}

		private void txtFirst_GotFocus(object sender, System.EventArgs e)
		{
			sip.Enabled = true;
		}

		private void txtFirst_LostFocus(object sender, System.EventArgs e)
		{
			sip.Enabled = false;
		}

		private void txtCompany_GotFocus(object sender, System.EventArgs e)
		{
			sip.Enabled = true;
		}

		private void txtCompany_LostFocus(object sender, System.EventArgs e)
		{
			sip.Enabled = false;
		}
	}
}
