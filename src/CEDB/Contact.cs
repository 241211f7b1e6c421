/*
 * Wraps a database record as a contact with last name, first name and company stored as string
 * properties under numeric ids. Each setter writes its property and then rebuilds a display
 * property from all three fields, and each getter returns an empty string when the property is
 * absent. Display can only be read; it changes only when one of the setters runs.
 */
using Dallerex.CeDb;

namespace CEDB
{
    public class Contact 
    {
        // properties for contact
        private const uint idLastName = 0x3A11001F;
        /// <summary>
        /// Numeric property ids under which each field is stored in the record; idDisplay is
        /// internal so other code in the assembly can read the display property by id.
        /// </summary>
        private const uint idFirstName = 0x3A06001F;
        private const uint idCompany = 0x3A16001F;
        internal const uint idDisplay = 0x4013001F;

        // the actual record that wraps the properties
        private CeDbRecord m_record;

        /// <summary>
        /// Starts from a new record, so every getter returns an empty string until a setter runs.
        /// </summary>
        public Contact()
        {
            m_record = new CeDbRecord();
        }

        /// <summary>
        /// A record passed in keeps its existing display value until one of the setters runs.
        /// </summary>
        public Contact(CeDbRecord record)
        {
            m_record = record;
        }

        public CeDbRecord Record 
        {
            get { return m_record; }
        }

        // update the display value given the various fields
        private void UpdateDisplay()
        {
            CeDbProperty prop;
            // Builds "Last, First (Company)" from whichever fields exist: Smith, Ann and Acme give
            // "Smith, Ann (Acme)"; only Ann gives "Ann"; only Acme gives "Acme". The comma and the
            // parentheses are added only when text already comes before them.
            string strDisplay = "";

            if (m_record.Properties.Contains(idLastName))
            {
                prop = m_record.Properties[idLastName];
                strDisplay = (string)prop.GetValue();
            }
            if (m_record.Properties.Contains(idFirstName))
            {
                prop = m_record.Properties[idFirstName];
                if (strDisplay.Length > 0)
                    strDisplay += ", ";
                strDisplay += (string)prop.GetValue();
            }
            if (m_record.Properties.Contains(idCompany))
            {
                prop = m_record.Properties[idCompany];
                if (strDisplay.Length > 0)
                {
                    string strCompany = (string)prop.GetValue();
                    // An empty company after a name adds nothing, so no empty parentheses appear.
                    if (strCompany.Length > 0)
                        strDisplay += " (" + strCompany + ")";
                }
                else
                {
                    strDisplay = (string)prop.GetValue();
                }
            }
           
            // The display property is created the first time and reused on later calls.
            if (m_record.Properties.Contains(idDisplay))
            {
                prop = m_record.Properties[idDisplay];
            }
            else
            {
                prop = new CeDbProperty(idDisplay);
                m_record.Properties.Add(prop);
            }

            prop.SetValue(strDisplay);
        }

        // utility to set a property
        private void SetStringProp(uint idProp, string strValue)
        {
            CeDbProperty prop;
            // Adds the property on the first write; later writes set the value on the same
            // property.
            if (m_record.Properties.Contains(idProp))
            {
                prop = m_record.Properties[idProp];
            }
            else
            {
                prop = new CeDbProperty(idProp);
                m_record.Properties.Add(prop);
            }
            prop.SetValue(strValue);
        }

        // utility to get a string property
        private string GetStringProp(uint idProp)
        {
            // A missing property reads as an empty string instead of failing.
            if (m_record.Properties.Contains(idProp))
            {
                CeDbProperty prop = m_record.Properties[idProp];
                return (string)prop.GetValue();
            }
            return "";
        }

        public string LastName
        {
            get { return GetStringProp(idLastName); }
            // Each setter refreshes the display property, so Display follows changes made through
            // these setters.
            set { SetStringProp(idLastName, value); UpdateDisplay(); }
        }
        public string FirstName 
        {
            get { return GetStringProp(idFirstName); }
            set { SetStringProp(idFirstName, value); UpdateDisplay(); }
        }
        public string Company
        {
            get { return GetStringProp(idCompany); }
            set { SetStringProp(idCompany, value); UpdateDisplay(); }
        }
        public string Display
        {
            get { return GetStringProp(idDisplay); }
        }

    }
}
