/*
 * Holds one text value per serving size (2, 4 and 6 persons); the recipe model reads the property
 * that matches the person count it is building.
 */
using System.Diagnostics;

namespace Telladex.Models.JSON
{
    public class PersonAmount
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _P2;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _P4;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _P6;


        public string P2
        {
            get { return _P2; }
            set { _P2 = value; }
        }

        public string P4
        {
            get { return _P4; }
            set { _P4 = value; }
        }

        public string P6
        {
            get { return _P6; }
            set { _P6 = value; }
        }
    }
}
