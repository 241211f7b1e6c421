using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace CEDB.Tests
{
	public class ProgramTests
	{
		static T Field<T>(object obj, string strName)
		{
			return (T)obj.GetType().GetField(strName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obj);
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
		public void FileExitEndsTheMessageLoop()
		{
			FormMain form = new FormMain();
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate { timer.Stop(); form.Menu.MenuItems[0].MenuItems[1].PerformClick(); };
			timer.Start();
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
			bool fUpOnLeave = true;
			for (int i = 0; i < boxes.Length; i++)
			{
				TextBox box = Field<TextBox>(form, boxes[i]);
				if (i < 3)
					box.LostFocus += delegate { fUpOnLeave = sip.Enabled; };
				box.Focus();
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
