/*
 * Main window: lists the records of one database table in a ListView and lets the user load, add,
 * edit and delete them through menus. The constructor binds m_table to the volume before any
 * handler can run. Each database action opens a record set on m_table, does one read loop, insert,
 * update or delete, and closes the set again. After an insert or a delete the whole list is
 * rebuilt from the table, while an edit only changes the selected item's text in place.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Dallerex.CeDb;

namespace CEDB
{
	public class FormMain : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mnuMain;
		private System.Windows.Forms.ListView listCont;
		private System.Windows.Forms.ColumnHeader colHdrName;
		private System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.MenuItem mnuFile;
		private System.Windows.Forms.MenuItem mnuFileLoad;
		private System.Windows.Forms.MenuItem mnuFileExit;
		private System.Windows.Forms.ContextMenu mnuList;
		private System.Windows.Forms.MenuItem mnuNew;
		private System.Windows.Forms.MenuItem mnuDelete;
		private System.Windows.Forms.MenuItem mnuProperties;
		/// <summary>
		/// Shared with m_table; UseSystem is called on it in the constructor before the table
		/// object is created.
		/// </summary>
		private CeDbVolume m_volume = new CeDbVolume();
		private CeDbTable m_table = null;


		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public FormMain()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			listCont.Font = this.Font;
			m_volume.UseSystem();
			m_table = new CeDbTable(m_volume, "Contacts Database");
		}

		/// <summary>
		/// Rebuilds the list from the database; the edit, new and delete handlers open m_table,
		/// which the constructor sets up.
		/// </summary>
		private void LoadList()
		{
			int oid = 0;
			Cursor cursor = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;
			listCont.Items.Clear();
			// Opening with a sort property makes reads follow that property's order, and
			// AutoIncrement lets each Read advance to the next record.
			CeDbRecordSet recset = m_table.Open(CeDbOpenFlags.AutoIncrement, Contact.idDisplay);
			// Suspends repainting while items are added; EndUpdate after the loop repaints once.
			listCont.BeginUpdate();
			do
			{
				// The loop treats an Id of 0 as the end of the records, so an empty table adds no
				// items.
				CeDbRecord record = recset.Read();
				oid = record.Id;
				if (oid != 0)
				{
					ContactItem item = new ContactItem(record);
					listCont.Items.Add(item);
				}
			} while (oid != 0);
			recset.Close();
			listCont.EndUpdate();
			Cursor.Current = cursor;
		}

		private void mnuFileLoad_Click(object sender, System.EventArgs e)
		{
			LoadList();
		}

		private void mnuFileExit_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void mnuProperties_Click(object sender, System.EventArgs e)
		{
			// Acts only when exactly one row is selected; with no selection or several, nothing
			// changes.
			if (listCont.SelectedIndices.Count != 1)
				return;
			int iSelected = listCont.SelectedIndices[0];
			ContactItem item  = (ContactItem)listCont.Items[iSelected];
			Contact contact = item.Contact;
			AddContactForm frmContact = new AddContactForm();
			frmContact.LastName = contact.LastName;
			frmContact.FirstName = contact.FirstName;
			frmContact.Company = contact.Company;
			DialogResult result = frmContact.ShowDialog ();
			if (result == DialogResult.OK)
			{
				contact.LastName = frmContact.LastName;
				contact.FirstName = frmContact.FirstName;
				contact.Company = frmContact.Company;
				// Only this item's text is changed; the list is not reloaded, so the row keeps its
				// position after an edit.
				item.Text = contact.Display;
				// Opened without a sort property, since this record set is used only for the
				// single update and then closed.
				CeDbRecordSet recset = m_table.Open(CeDbOpenFlags.None, 0);
				recset.Update(contact.Record);
				recset.Close();
			}
			// Disposed whatever result the dialog returned.
			frmContact.Dispose();
		}

		private void mnuNew_Click(object sender, System.EventArgs e)
		{
			AddContactForm frmContact = new AddContactForm();
			DialogResult result = frmContact.ShowDialog ();
			if (result == DialogResult.OK)
			{
				Contact contact = new Contact();
				contact.LastName = frmContact.LastName;
				contact.FirstName = frmContact.FirstName;
				contact.Company = frmContact.Company;
				CeDbRecordSet recset = m_table.Open(CeDbOpenFlags.None, 0);
				recset.Insert(contact.Record);
				recset.Close();
				// Reloads so that the inserted record appears in the table's sort order.
				LoadList();
			}
			frmContact.Dispose();
		}

		private void mnuDelete_Click(object sender, System.EventArgs e)
		{
			if (listCont.SelectedIndices.Count != 1)
				return;
			int iSelected = listCont.SelectedIndices[0];
			ContactItem item  = (ContactItem)listCont.Items[iSelected];
			Contact contact = item.Contact;
			DialogResult result;
			// Button2 makes No the default button, so the delete goes ahead only when Yes is
			// chosen explicitly.
			result = MessageBox.Show (contact.Display, "Confirm delete", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
			if (result == DialogResult.Yes)
			{
				CeDbRecordSet recset = m_table.Open(CeDbOpenFlags.None, 0);
				recset.Delete(contact.Record);
				recset.Close();
				LoadList();
			}
		}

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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mnuMain = new System.Windows.Forms.MainMenu();
			this.mnuFile = new System.Windows.Forms.MenuItem();
			this.mnuFileLoad = new System.Windows.Forms.MenuItem();
			this.mnuFileExit = new System.Windows.Forms.MenuItem();
			this.mnuList = new System.Windows.Forms.ContextMenu();
			this.mnuNew = new System.Windows.Forms.MenuItem();
			this.mnuDelete = new System.Windows.Forms.MenuItem();
			this.mnuProperties = new System.Windows.Forms.MenuItem();
			this.listCont = new System.Windows.Forms.ListView();
			this.colHdrName = new System.Windows.Forms.ColumnHeader();
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.SuspendLayout();
			//
			// mnuMain
			//
			this.mnuMain.MenuItems.Add(this.mnuFile);
			//
			// mnuFile
			//
			this.mnuFile.MenuItems.Add(this.mnuFileLoad);
			this.mnuFile.MenuItems.Add(this.mnuFileExit);
			this.mnuFile.Text = "File";
			//
			// mnuFileLoad
			//
			this.mnuFileLoad.Text = "Load";
			this.mnuFileLoad.Click += new System.EventHandler(this.mnuFileLoad_Click);
			//
			// mnuFileExit
			//
			this.mnuFileExit.Text = "Exit";
			this.mnuFileExit.Click += new System.EventHandler(this.mnuFileExit_Click);
			//
			// mnuList
			//
			this.mnuList.MenuItems.Add(this.mnuNew);
			this.mnuList.MenuItems.Add(this.mnuDelete);
			this.mnuList.MenuItems.Add(this.mnuProperties);
			//
			// mnuNew
			//
			this.mnuNew.Text = "New";
			this.mnuNew.Click += new System.EventHandler(this.mnuNew_Click);
			//
			// mnuDelete
			//
			this.mnuDelete.Text = "Delete";
			this.mnuDelete.Click += new System.EventHandler(this.mnuDelete_Click);
			//
			// mnuProperties
			//
			this.mnuProperties.Text = "Properties";
			this.mnuProperties.Click += new System.EventHandler(this.mnuProperties_Click);
			//
			// listCont
			//
			this.listCont.Columns.Add(this.colHdrName);
			this.listCont.ContextMenu = this.mnuList;
			this.listCont.FullRowSelect = true;
			this.listCont.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.listCont.Location = new System.Drawing.Point(-1, -1);
			this.listCont.Size = new System.Drawing.Size(242, 272);
			this.listCont.View = System.Windows.Forms.View.Details;
			//
			// colHdrName
			//
			this.colHdrName.Text = "ColumnHeader";
			this.colHdrName.Width = 220;
			//
			// FormMain
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Menu = this.mnuMain;
			this.Controls.Add(this.listCont);
			this.Controls.Add(this.toolBar1);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.Name = "FormMain";
			this.Text = "CEDB Sample";
			this.ResumeLayout(false);
		}
		#endregion
	}


}
