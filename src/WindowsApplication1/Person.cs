/*
 * Holds one contact's database row id, address, first name, last name and organization as plain
 * get/set properties, with no validation or other behavior; string properties stay null and the
 * row id stays zero until they are assigned.
 */
using System.Data.SQLite;
using System.Windows.Forms;

namespace WindowsApplication1
{
    class Person
    {
        private int rowid;
        private string address;
        private string first;
        private string last;
        private string organization;

        public int RowId
        {
            get { return rowid; }
            set { rowid = value; }
        }

        public string Address
        {
            get { return address; }
            set { address = value; }
        }

        public string First
        {
            get { return first; }
            set { first = value; }
        }

        public string Last
        {
            get { return last; }
            set { last = value; }
        }

        public string Organization
        {
            get { return organization; }
            set { organization = value; }
        }
    }
}
