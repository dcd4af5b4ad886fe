/*
 * Checks that the SQL helpers write dates, strings, null tests and dotted field names in each
 * database's own syntax.
 */
using System;
using Xunit;
using ZallaFen;

namespace ZallaFen.Tests
{
    public class DataHandlerTests
    {
        [Fact]
        public void SqlLiteralsFollowTheDialect()
        {
            DateTime d = new DateTime(2024, 3, 5, 14, 7, 9);
            Assert.Equal("'2024-03-05 14:07:09'", DataHandler.CSqlDateTime(d, DataHandler.SupportedDatabases.MariaDB));
            Assert.Equal("#03/05/2024#", DataHandler.CSqlDate(d, DataHandler.SupportedDatabases.MSAccess));
            // The C# literal holds O'Neil \ x; for MySql both the quote and the backslash come out
            // doubled.
            Assert.Equal("'O''Neil \\\\ x'", DataHandler.CSqlString("O'Neil \\ x", DataHandler.SupportedDatabases.MySql));
            Assert.Equal("IFNULL(a,'')", DataHandler.IsNullCondition("a", DataHandler.SupportedDatabases.MySql));
            Assert.Equal("`T`.`Grouping`", DataHandler.EscapeSqlField("T.Grouping", DataHandler.SupportedDatabases.MariaDB));
        }
    }
}
