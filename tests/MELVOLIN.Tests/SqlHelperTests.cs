/*
 * Checks that CreateParameter adds the @ prefix only where it is missing, stores DBNull for a
 * blank or null number or date, and leaves a blank text value as it is.
 */
using System;
using System.Data;
using MELVOLIN.Common.Data;
using Xunit;

namespace MELVOLIN.Tests
{
    public class SqlHelperTests
    {
        [Fact]
        public void PrefixesNamesAndTurnsBlankNumbersAndDatesIntoDBNull()
        {
            var parameter = SqlHelper.CreateParameter("Qty", SqlDbType.Int, " ");
            Assert.Equal("@Qty", parameter.ParameterName);
            Assert.Equal(DBNull.Value, parameter.Value);

            Assert.Equal("@Qty", SqlHelper.CreateParameter("@Qty", SqlDbType.Int, 5).ParameterName);
            Assert.Equal(DBNull.Value, SqlHelper.CreateParameter("When", SqlDbType.DateTime, null).Value);
            Assert.Equal(" ", SqlHelper.CreateParameter("Name", SqlDbType.NVarChar, " ").Value);
        }
    }
}
