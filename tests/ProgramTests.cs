/*
 * Drives FormMain through its File menu and the list's context menu, on a system volume in a
 * temporary file. Store writes contacts through the library directly, behind the form's back.
 * Private controls are read by reflection. Click answers the modal dialogs opened by a menu click
 * with a timer that runs on the UI thread while the click is blocked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Dallerex.CeDb;
using Xunit;

namespace CEDB.Tests
{
	/// <summary>
	/// The program's jobs through FormMain's own menus, on a new system volume in a temporary file
	/// for each test; a timer answers the dialogs that they open.
	/// </summary>
	public class ProgramTests : IDisposable
	{
		/// <summary>
		/// GetTempFileName creates an empty file; the constructor deletes it, so the system volume
		/// starts from a path with no file behind it.
		/// </summary>
		string m_strFile = Path.GetTempFileName();

		public ProgramTests()
		{
			File.Delete(m_strFile);
			Environment.SetEnvironmentVariable("CEDB_SYSTEM_VOLUME", m_strFile);
		}

		public void Dispose()
		{
			File.Delete(m_strFile);
		}

		static T Field<T>(object obj, string strName)
		{
			// GetField gives null for an unknown name, so a renamed control fails here with a
			// NullReferenceException.
			return (T)obj.GetType().GetField(strName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obj);
		}

		/// <summary>
		/// The form does not learn of the stored contact by itself; a test must click File &gt;
		/// Load to see it in the list.
		/// </summary>
		static void Store(string strLast, string strFirst, string strCompany)
		{
			Contact contact = new Contact();
			contact.LastName = strLast;
			contact.FirstName = strFirst;
			contact.Company = strCompany;
			CeDbVolume volume = new CeDbVolume();
			volume.UseSystem();
			CeDbRecordSet recset = new CeDbTable(volume, "Contacts Database").Open(CeDbOpenFlags.None, 0);
			recset.Insert(contact.Record);
			recset.Close();
		}

		static FormMain Loaded()
		{
			FormMain form = new FormMain();
			form.Show();
			// The first item of the first menu is File > Load.
			form.Menu.MenuItems[0].MenuItems[0].PerformClick();
			return form;
		}

		static ListView List(FormMain form)
		{
			return Field<ListView>(form, "listCont");
		}

		static string[] Rows(FormMain form)
		{
			List<string> rows = new List<string>();
			foreach (ListViewItem item in List(form).Items)
				rows.Add(item.Text);
			return rows.ToArray();
		}

		/// <summary>
		/// Clicks the list's context menu item while a timer hands each dialog that opens to
		/// answer; returns the dialogs' titles. A dialog that answer fails on or leaves open is
		/// closed, so a broken job fails the test rather than hangs it.
		/// </summary>
		static List<string> Click(FormMain form, int iItem, Action<Form> answer)
		{
			List<string> titles = new List<string>();
			Exception error = null;
			// This is a Windows Forms timer, so its ticks run on the UI thread, pumped by the
			// modal dialog's own message loop while PerformClick waits in it.
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				// OpenForms is copied first because closing a dialog changes the collection being
				// enumerated.
				foreach (Form dialog in new List<Form>(System.Linq.Enumerable.Cast<Form>(Application.OpenForms)))
				{
					// A dialog whose DialogResult is already set is closing; skipping it keeps a
					// dialog from being answered twice on later ticks.
					if (dialog.Modal && dialog.DialogResult == DialogResult.None)
					{
						titles.Add(dialog.Text);
						try
						{
							answer(dialog);
						}
						catch (Exception e)
						{
							// The failure is kept and rethrown after the click returns, so it
							// reaches the test's own call.
							error = e;
						}
						if (dialog.DialogResult == DialogResult.None)
							dialog.Close();
					}
				}
			};
			timer.Start();
			try
			{
				List(form).ContextMenu.MenuItems[iItem].PerformClick();
			}
			finally
			{
				// Stopped in finally so the timer does not keep firing into later tests if the
				// click throws.
				timer.Stop();
			}
			if (error != null)
				throw error;
			return titles;
		}

		static void Fill(Form dialog, string strLast, string strFirst, string strCompany)
		{
			AddContactForm frmContact = (AddContactForm)dialog;
			frmContact.LastName = strLast;
			frmContact.FirstName = strFirst;
			frmContact.Company = strCompany;
			// The dialog's first menu item is the one these tests use to accept the entries.
			frmContact.Menu.MenuItems[0].PerformClick();
		}

		[Fact]
		public void Start()
		{
			FormMain form = new FormMain();
			form.Show();
			Assert.Equal("CEDB Sample", form.Text);
			Assert.Equal("File", form.Menu.MenuItems[0].Text);
			Assert.Equal("Load", form.Menu.MenuItems[0].MenuItems[0].Text);
			Assert.Equal("Exit", form.Menu.MenuItems[0].MenuItems[1].Text);
			ListView list = Field<ListView>(form, "listCont");
			Assert.Equal(new[] { "New", "Delete", "Properties" }, new[] { list.ContextMenu.MenuItems[0].Text, list.ContextMenu.MenuItems[1].Text, list.ContextMenu.MenuItems[2].Text });
			Assert.Empty(list.Items);
			form.Close();
		}

		[Fact]
		public void FileLoadListsContactsInDisplayNameOrder()
		{
			FormMain form = Loaded();
			Assert.Empty(Rows(form));
			Store("Smith", "John", "Acme");
			Store("Doe", "Jane", "");
			Store("Brown", "Bob", "Initech");
			form.Menu.MenuItems[0].MenuItems[0].PerformClick();
			// Rows come sorted by display name, and an empty company leaves off the parenthesized
			// part.
			Assert.Equal(new[] { "Brown, Bob (Initech)", "Doe, Jane", "Smith, John (Acme)" }, Rows(form));
			form.Close();
		}

		[Fact]
		public void NewStoresTheContactInItsPlace()
		{
			Store("Smith", "John", "Acme");
			// New before any Load: the table is there from the start.
			FormMain form = new FormMain();
			form.Show();
			List<string> titles = Click(form, 0, delegate(Form dialog)
			{
				Assert.Equal("", ((AddContactForm)dialog).LastName);
				Fill(dialog, "Doe", "Jane", "");
			});
			Assert.Equal(new[] { "Contact" }, titles);
			// The list shows both contacts without a Load, so New refreshes the whole list from
			// the database.
			Assert.Equal(new[] { "Doe, Jane", "Smith, John (Acme)" }, Rows(form));

			// Closed without OK, it stores nothing.
			Click(form, 0, delegate(Form dialog) { ((AddContactForm)dialog).LastName = "Adams"; dialog.Close(); });
			// Loading again shows that the abandoned entry was never written.
			form.Menu.MenuItems[0].MenuItems[0].PerformClick();
			Assert.Equal(new[] { "Doe, Jane", "Smith, John (Acme)" }, Rows(form));
			form.Close();
		}

		[Fact]
		public void PropertiesEditsTheOneSelectedContact()
		{
			Store("Smith", "John", "Acme");
			Store("Doe", "Jane", "");
			FormMain form = Loaded();
			// With no selection, or with two items selected, Properties opens no dialog; only a
			// single selection opens one, filled from that contact.
			Assert.Empty(Click(form, 2, delegate(Form dialog) { dialog.Close(); }));
			List(form).Items[0].Selected = true;
			List(form).Items[1].Selected = true;
			Assert.Empty(Click(form, 2, delegate(Form dialog) { dialog.Close(); }));

			List(form).Items[1].Selected = false;
			Click(form, 2, delegate(Form dialog)
			{
				AddContactForm frmContact = (AddContactForm)dialog;
				Assert.Equal(new[] { "Doe", "Jane", "" }, new[] { frmContact.LastName, frmContact.FirstName, frmContact.Company });
				Fill(dialog, "Doe", "Jane", "Initech");
			});
			Assert.Equal(new[] { "Doe, Jane (Initech)", "Smith, John (Acme)" }, Rows(form));
			// The edited row survives a reload, so the change was stored and not just shown.
			form.Menu.MenuItems[0].MenuItems[0].PerformClick();
			Assert.Equal(new[] { "Doe, Jane (Initech)", "Smith, John (Acme)" }, Rows(form));
			form.Close();
		}

		[Fact]
		public void DeleteAsksAndDeletesOnYes()
		{
			Store("Smith", "John", "Acme");
			Store("Doe", "Jane", "");
			FormMain form = Loaded();
			List(form).Items[1].Selected = true;
			// No is the default button, the one with focus.
			List<string> titles = Click(form, 1, delegate(Form dialog) { ((Button)dialog.ActiveControl).PerformClick(); });
			Assert.Equal(new[] { "Confirm delete" }, titles);
			Assert.Equal(new[] { "Doe, Jane", "Smith, John (Acme)" }, Rows(form));
			// Setting DialogResult to Yes closes the confirmation with that answer.
			Click(form, 1, delegate(Form dialog) { dialog.DialogResult = DialogResult.Yes; });
			Assert.Equal(new[] { "Doe, Jane" }, Rows(form));
			form.Close();
		}

		[Fact]
		public void FileExitEndsTheMessageLoop()
		{
			FormMain form = new FormMain();
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate { timer.Stop(); form.Menu.MenuItems[0].MenuItems[1].PerformClick(); };
			timer.Start();
			// Run returns only once the main form closes, and the closed form is disposed.
			Application.Run(form);
			Assert.True(form.IsDisposed);
		}

		[Fact]
		public void InputPanelFollowsTextBoxFocus()
		{
			AddContactForm form = new AddContactForm();
			form.Show();
			Microsoft.WindowsCE.Forms.InputPanel sip = Field<Microsoft.WindowsCE.Forms.InputPanel>(form, "sip");
			// Focus goes round the three boxes and back to the first, so each one is left once.
			string[] boxes = { "txtLast", "txtFirst", "txtCompany", "txtLast" };
			// Records sip.Enabled at the moment a box loses focus; resetting it to true after each
			// check makes a missing LostFocus fail the next assert.
			bool fUpOnLeave = true;
			for (int i = 0; i < boxes.Length; i++)
			{
				TextBox box = Field<TextBox>(form, boxes[i]);
				// Handlers are added only on the first pass, so revisiting txtLast does not attach
				// a second one.
				if (i < 3)
					box.LostFocus += delegate { fUpOnLeave = sip.Enabled; };
				box.Focus();
				// Lets the focus and LostFocus events run before the panel's state is checked.
				Application.DoEvents();
				Assert.True(sip.Enabled, boxes[i]);
				if (i > 0)
					Assert.False(fUpOnLeave, boxes[i - 1]);
				fUpOnLeave = true;
			}
			form.Close();
		}
	}
}
