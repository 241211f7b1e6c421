/*
 * A list view row backed by a Contact built from a database record, with the row text set to the
 * contact's display value.
 */
using Dallerex.CeDb;

namespace CEDB
{
    public class ContactItem : System.Windows.Forms.ListViewItem
    {
        private Contact m_contact;

        public ContactItem(CeDbRecord record)
        {
            m_contact = new Contact(record);
            this.Text = m_contact.Display;
        }

        public Contact Contact 
        {
            get { return m_contact; }
            // Replacing the contact does not change the row's Text.
            set { m_contact = value; }
        }
    }
}
