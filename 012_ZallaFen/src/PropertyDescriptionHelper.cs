/*
 * Reads the property descriptors of an object through TypeDescriptor and presents their metadata,
 * either as a DataTable or through single lookups by name. The metadata covers name, display name,
 * category, description, default value, type and maximum string length. The constructor captures
 * the descriptor collection once. Entries builds its table on first access through InitTable and
 * LoadTable. LoadTable and ParamStringFromItem share the GetDefaultValue and GetStringLenght
 * helpers. The lookup methods return empty text or zero instead of throwing when a name is
 * unknown.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.Data;

namespace ZallaFen
{
    /// <summary>
    /// PropertyDescriptor-Details eines Objektes
    /// </summary>
    public class PropertyDescriptionHelper
    {
        private Object m_Object;
        /// <summary>
        /// Read once in the constructor and reused by every method below.
        /// </summary>
        private PropertyDescriptorCollection m_Collection;
        private DataTable dtEntries;
        /// <summary>
        /// When true, the table lists only properties whose IsBrowsable is true. The one-argument
        /// constructor keeps this default.
        /// </summary>
        private bool m_onlyBrowsable = true;

        /// <summary>
        /// PropertyDescriptor-Details eines Objektes
        /// </summary>
        /// <param name="objX">Objekt mit PropertyDescriptor-Attributen</param>
        public PropertyDescriptionHelper(Object objX)
        {
            m_Object = objX;
            m_Collection = TypeDescriptor.GetProperties(m_Object);
        }

        /// <summary>
        /// PropertyDescriptor-Details eines Objektes
        /// </summary>
        /// <param name="objX">Objekt mit PropertyDescriptor-Attributen</param>
        /// <param name="mbOnlyBrowsable">Anzuzeigende Details</param>
        public PropertyDescriptionHelper(Object objX, bool mbOnlyBrowsable)
        {
            m_Object = objX;
            m_Collection = TypeDescriptor.GetProperties(m_Object);
            m_onlyBrowsable = mbOnlyBrowsable;
        }

        /// <summary>
        /// PropertyDescriptionCollection des Objektes
        /// </summary>
        public PropertyDescriptorCollection Collection
        {
            get { return m_Collection; }
        }
        /// <summary>
        /// Gibt Property-Abschnitte als Datatable wieder
        /// </summary>
        public DataTable Entries
        {
            get 
            {
                // The table is built once and cached, so repeated reads return the same DataTable
                // instance.
                if (dtEntries == null)
                {
                    InitTable();
                    LoadTable();
                }
                return dtEntries; 
            }
        }

        private void InitTable()
        {
            // The table is named after the object's runtime type. All columns are strings except
            // IsBrowsable (Boolean) and MaxLenght (Int32), and their order must match the values
            // LoadTable adds.
            dtEntries = new DataTable(m_Object.GetType().Name);
            dtEntries.Columns.Add("Name", System.Type.GetType("System.String"));
            dtEntries.Columns.Add("DisplayName", System.Type.GetType("System.String"));
            dtEntries.Columns.Add("Category", System.Type.GetType("System.String"));
            dtEntries.Columns.Add("Description", System.Type.GetType("System.String"));
            dtEntries.Columns.Add("DefaultValue", System.Type.GetType("System.String"));
            dtEntries.Columns.Add("Type", System.Type.GetType("System.String"));
            dtEntries.Columns.Add("IsBrowsable", System.Type.GetType("System.Boolean"));
            dtEntries.Columns.Add("Searchfield", System.Type.GetType("System.String"));
            dtEntries.Columns.Add("MaxLenght", System.Type.GetType("System.Int32"));
        }

        private void LoadTable()
        {
            foreach (PropertyDescriptor item in m_Collection)
            {
                // Every property passes when m_onlyBrowsable is false; otherwise only browsable
                // properties are added.
                if (!m_onlyBrowsable || (m_onlyBrowsable && item.IsBrowsable))
                {
                    // Values follow the column order from InitTable. Searchfield joins name,
                    // display name, category and description with spaces, for example "Width Width
                    // Layout Control width", so one column can be searched for all four.
                    dtEntries.Rows.Add(new Object[] {item.Name,
                                                    item.DisplayName, 
                                                    item.Category,
                                                    item.Description,
                                                    GetDefaultValue(item), 
                                                    item.PropertyType.ToString(), 
                                                    item.IsBrowsable, 
                                                    (item.Name + " " + item.DisplayName + " " + item.Category + " " + item.Description), 
                                                    GetStringLenght(item)}
                                      );
                }
            }
        }

        /// <summary>
        /// Gibt ein einzelnes ParamString-Item aus einem Property-Deatail heraus
        /// </summary>
        /// <param name="item">Property-Deatil</param>
        public ParamString ParamStringFromItem(PropertyDescriptor item)
        {
            // Builds pipe-separated key=value pairs from the same metadata as a table row. The
            // boolean appears as True or False, and a missing length appears as 0.
            return new ParamString("Name=" + item.Name + "|Description=" + item.Description + "|Category=" + item.Category + "|DisplayName=" + item.DisplayName +
                                                        "|IsBrowsable=" + item.IsBrowsable + "|MaxLenght=" + GetStringLenght(item) +
                                                        "|DefaultValue=" + GetDefaultValue(item) + "|Type=" + item.PropertyType.ToString());                                                   
        }

        /// <summary>
        /// Gibt den in der Eigenschaft 'DefaultValue' verfügbaren Wert einer bestimmten Variablen wieder
        /// </summary>
        public string GetDefaultValue(string sName)
        {
            string result = "";
            try
            {
                // Find with ignoreCase false needs an exact, case-sensitive name match. An unknown
                // name leaves the result empty.
                PropertyDescriptor prop = m_Collection.Find(sName, false);
                if (prop != null)
                {
                    result = GetDefaultValue(prop);
                }
            }
            catch
            {
            }
            return result;
        }
        /// <summary>
        /// Gibt den in der Eigenschaft 'DefaultValue' verfügbaren Wert einer bestimmten Variablen wieder
        /// </summary>
        public string GetDefaultValue(PropertyDescriptor item)
        {
            string result = "";
            try
            {
                if (item != null)
                {
                    AttributeCollection collection = item.Attributes;
                    // The collection is indexed by attribute type. When the property has no
                    // DefaultValueAttribute the lookup yields null, and the empty string is
                    // returned.
                    DefaultValueAttribute attribValues = (DefaultValueAttribute)collection[typeof(DefaultValueAttribute)];
                    if (attribValues != null)
                    {
                        result = DataHandler.CString(attribValues.Value);
                    }
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Gibt den in der Eigenschaft 'StringLength' verfügbaren Wert einer bestimmten Variablen wieder
        /// </summary>
        public int GetStringLenght(string sName)
        {
            // Returns 0 when the name is unknown or the property has no StringLengthAttribute.
            int result = 0;
            try
            {
                PropertyDescriptor prop = m_Collection.Find(sName, false);
                if (prop != null)
                {
                    result = GetStringLenght(prop);
                }
            }
            catch
            {
            }
            return result;
        }
        /// <summary>
        /// Gibt den in der Eigenschaft 'StringLength' verfügbaren Wert wieder
        /// </summary>
        public int GetStringLenght(PropertyDescriptor item)
        {
            int result = 0;
            try
            {
                if (item != null)
                {
                    AttributeCollection collection = item.Attributes;
                    StringLengthAttribute attribValues = (StringLengthAttribute)collection[typeof(StringLengthAttribute)];
                    if (attribValues != null)
                    {
                        result = DataHandler.CInt(attribValues.MaximumLength);
                    }
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Liefert den DisplayName der Variablen wieder
        /// </summary>
        public string GetDisplayName(string sName)
        {
            string result = "";
            try
            {
                // Find returns null for an unknown name, so reading DisplayName throws and the
                // catch leaves the empty string.
                result = m_Collection.Find(sName, false).DisplayName;
            }
            catch { }
            return result;
        }

        /// <summary>
        /// Liefert den Category der Variablen wieder
        /// </summary>
        public string GetCategory(string sName)
        {
            string result = "";
            try
            {
                // Handles nulls the same way as GetDisplayName: an unknown name yields an empty
                // string.
                result = m_Collection.Find(sName, false).Category;
            }
            catch { }
            return result;
        }
    }
}
