using System;
using System.Data;

namespace ZallaFen
{
    /// <summary>Names the data row of a grid row that an event concerns, e.g. the row double-clicked.</summary>
    public class DataGridRowEventArgs : EventArgs
    {
        private readonly DataRow mRow;

        public DataGridRowEventArgs(DataRow row)
        {
            mRow = row;
        }

        public DataRow Row
        {
            get { return mRow; }
        }
    }
}
